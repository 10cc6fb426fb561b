/*
 * Checks the safe's combination: it shows the code on its TextMesh, and IsValid(position, digit)
 * accepts only the digit at that position. MakeSafe sets the private fields while the object is
 * inactive, so the component starts with them.
 */
using UnityEngine;
using Xunit;

public class SafeTests
{
    public SafeTests() { Host.Reset(); }

    private static SafeCombination MakeSafe(int code, bool randomize, out TextMesh display)
    {
        GameObject go = new GameObject("Safe");
        go.SetActive(false);
        display = go.AddComponent<TextMesh>();
        SafeCombination safe = go.AddComponent<SafeCombination>();
        Host.SetField(safe, "_combination", code);
        Host.SetField(safe, "_randomize", randomize);
        Host.SetField(safe, "_textMesh", display);
        go.SetActive(true);
        return safe;
    }

    [Fact]
    public void CodeCheckAcceptsEachDigitInPlaceAndShowsTheCode()
    {
        SafeCombination safe = MakeSafe(4071, false, out TextMesh display);
        Host.Step();

        Assert.Equal("4071", display.text);
        Assert.True(safe.IsValid(0, 4));
        Assert.True(safe.IsValid(1, 0));
        Assert.True(safe.IsValid(3, 1));
        // In 4071 position 2 holds 7, so (2, 1) fails, and positions outside 0 to 3 fail too.
        Assert.False(safe.IsValid(2, 1));
        Assert.False(safe.IsValid(4, 1));
        Assert.False(safe.IsValid(-1, 4));
    }

    [Fact]
    public void RandomizedCodeHasFourDigitsAndIsShown()
    {
        Host.Seed(7);
        SafeCombination safe = MakeSafe(2569, true, out TextMesh display);
        Host.Step();

        Assert.Equal(4, display.text.Length);
        Assert.Equal(display.text, safe.combinationString);
        // The first shown digit is accepted at position 0, so the shown text is the code that
        // IsValid checks.
        Assert.True(safe.IsValid(0, display.text[0] - '0'));
    }
}
