using System.IO;
using Xunit;

public class ExampleTests
{
    /// <summary>
    /// The start: the README's intro script shows the intro texts, and Space loads the house.
    /// </summary>
    [Fact]
    public void IntroScriptShowsTheIntroAndSpaceLoadsTheHouse()
    {
        StringWriter output = new StringWriter();
        Assert.True(Program.Play(new StringReader(File.ReadAllText("../../../../example/scripts/intro.txt")), output));

        string screen = output.ToString();
        Assert.Contains("GUIText  PressSpace: \"Press 'Space' to start\"", screen);
        Assert.True(screen.IndexOf("PressSpace") < screen.IndexOf("scene    1"));
    }

    [Fact]
    public void ScriptLineThatCannotBeReadStopsThePlay()
    {
        StringWriter output = new StringWriter();
        Assert.False(Program.Play(new StringReader("wait 1\nhold Nokey 2\n"), output));
        Assert.Contains("script line 2: hold Nokey 2 (unknown key Nokey)", output.ToString());
    }
}
