using System.IO;
using Xunit;

public class ExampleTests
{
    private static string Play(string script)
    {
        StringWriter output = new StringWriter();
        Assert.True(Program.Play(new StringReader(File.ReadAllText("../../../../example/scripts/" + script)), output));
        return output.ToString();
    }

    /// <summary>
    /// The start: the intro, Space loads the house, and the thief plays it through to the result
    /// screen, each line computed by src's classes from the script's input.
    /// </summary>
    [Fact]
    public void WinScriptPlaysFromTheIntroToTheResultScreen()
    {
        string screen = Play("win.txt");

        Assert.True(screen.IndexOf("PressSpace: \"Press 'Space' to start\"") < screen.IndexOf("scene    1"));
        Assert.Contains("TextMesh SafeDisplay: \"OPEN\"", screen);
        Assert.Contains("log      Striking out: Goldbar", screen);
        Assert.Contains("GUIText  EscapedText: \"You escaped!\"", screen);
        Assert.Contains("GUIText  LootResultText: \"with $6750 of loot\"", screen);
    }

    /// <summary>
    /// The owner comes home early after the red wire is cut, catches the thief and the fail screen
    /// shows; Space loads the level again.
    /// </summary>
    [Fact]
    public void CaughtScriptEndsOnTheFailScreenAndSpacePlaysAgain()
    {
        string screen = Play("caught.txt");

        Assert.Contains("log      Chasing Target!", screen);
        Assert.Contains("log      Hit: Thief", screen);
        int failed = screen.IndexOf("GUIText  FailedText: \"You were caught!\"");
        Assert.True(failed > 0);
        Assert.True(screen.IndexOf("scene    1", failed) > failed);
    }

    [Fact]
    public void ScriptLineThatCannotBeReadStopsThePlay()
    {
        StringWriter output = new StringWriter();
        Assert.False(Program.Play(new StringReader("wait 1\nhold Nokey 2\n"), output));
        Assert.Contains("script line 2: hold Nokey 2 (unknown key Nokey)", output.ToString());
    }
}
