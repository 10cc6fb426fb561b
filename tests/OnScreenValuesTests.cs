/*
 * Checks widgets that show values on screen. A slider maps a number onto a marker position between
 * two points, a value list steps through labels with next and previous, and material blends fade
 * and scroll over time. The builders fill the public fields and step once, so each widget shows
 * its start value before the asserts run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>On-screen values: GUITextSlider, GUITextValues and BlendTransitions.</summary>
public class OnScreenValuesTests
{
    public OnScreenValuesTests() { Host.Reset(); }

    private static Transform Point(float x)
    {
        Transform t = new GameObject("end").transform;
        t.position = new Vector3(x, 1f, 0f);
        return t;
    }

    private static GUITextSlider MakeSlider(float min, float max, float start, float increments, bool integers)
    {
        GUITextSlider slider = new GameObject("Slider").AddComponent<GUITextSlider>();
        slider._MinValue = min;
        slider._MaxValue = max;
        slider._StartValue = start;
        slider._Increments = increments;
        slider._RoundToIntegers = integers;
        slider._Value = new GameObject("Value").AddComponent<GUIText>();
        // With the ends at x = 0 and x = 4, the marker's x is (value - min) / (max - min) * 4.
        slider._MinTransform = Point(0f);
        slider._MaxTransform = Point(4f);
        slider._SliderTransform = new GameObject("Marker").transform;
        Host.Step();
        return slider;
    }

    [Fact]
    public void SliderPlacesItsMarkerByValueBetweenItsEnds()
    {
        GUITextSlider slider = MakeSlider(-1f, 1f, 0f, 0.25f, false);
        // Start value 0 on -1..1 is halfway, so x = 2 and the text shows "0".
        Assert.Equal(new Vector3(2f, 1f, 0f), slider._SliderTransform.position);
        Assert.Equal("0", slider._Value.text);

        slider.IncreaseValue();
        // A value of 0.25 gives (1.25 / 2) * 4 = 2.5.
        Assert.Equal(new Vector3(2.5f, 1f, 0f), slider._SliderTransform.position);
        Assert.Equal("0.25", slider._Value.text);

        slider.CurrentValue = -0.5f;
        // Setting CurrentValue moves the marker too: -0.5 gives 0.25 * 4 = 1.
        Assert.Equal(new Vector3(1f, 1f, 0f), slider._SliderTransform.position);
        Assert.Equal("-0.5", slider._Value.text);
    }

    [Fact]
    public void SliderStopsAtItsEnds()
    {
        GUITextSlider slider = MakeSlider(-1f, 1f, 0.9f, 0.25f, false);
        // 0.9 + 0.25 would be 1.15, so the value stops at the maximum 1, at the right end.
        slider.IncreaseValue();
        Assert.Equal(1f, slider.CurrentValue);
        Assert.Equal(new Vector3(4f, 1f, 0f), slider._SliderTransform.position);

        // An out-of-range set followed by a decrease lands on the minimum, at the left end.
        slider.CurrentValue = -7f;
        slider.DecreaseValue();
        Assert.Equal(-1f, slider.CurrentValue);
        Assert.Equal(new Vector3(0f, 1f, 0f), slider._SliderTransform.position);
    }

    [Fact]
    public void IntegerSliderStepsByOneAndShowsWholeNumbers()
    {
        GUITextSlider slider = MakeSlider(0f, 8f, 2f, 3f, true);
        // With integers on, the step is 1 despite increments of 3: 2 becomes 3, at 3 / 8 * 4 =
        // 1.5.
        slider.IncreaseValue();
        Assert.Equal(3f, slider.CurrentValue);
        Assert.Equal("3", slider._Value.text);
        Assert.Equal(new Vector3(1.5f, 1f, 0f), slider._SliderTransform.position);

        slider.DecreaseValue();
        slider.DecreaseValue();
        Assert.Equal("1", slider._Value.text);
    }

    private static GUITextValues MakeValues(bool clamp, int defaultIndex)
    {
        GUITextValues values = new GameObject("Values").AddComponent<GUITextValues>();
        values._Values = new List<string> { "Low", "Medium", "High" };
        values._DefaultIndex = defaultIndex;
        values._Clamp = clamp;
        values._Value = new GameObject("Value").AddComponent<GUIText>();
        Host.Step();
        return values;
    }

    [Fact]
    public void ValuesStepThroughAndWrapAtTheEnds()
    {
        // Unclamped, stepping past either end wraps around the three labels.
        GUITextValues values = MakeValues(false, 1);
        Assert.Equal("Medium", values._Value.text);

        values.NextValue();
        Assert.Equal("High", values._Value.text);
        values.NextValue();
        Assert.Equal("Low", values._Value.text);
        Assert.Equal(0, values.ActiveIndex);
        values.PreviousValue();
        Assert.Equal("High", values.ActiveValue);
        Assert.Equal("High", values._Value.text);
    }

    [Fact]
    public void ClampedValuesStopAtTheEnds()
    {
        GUITextValues values = MakeValues(true, 2);
        values.NextValue();
        Assert.Equal("High", values._Value.text);

        // Clamped, an out-of-range index followed by Previous settles on the first label.
        values.ActiveIndex = -4;
        values.PreviousValue();
        Assert.Equal(0, values.ActiveIndex);
        Assert.Equal("Low", values._Value.text);
    }

    private static BlendTransitions.Blending Blend(float wait, TransitionDirection direction, float alpha)
    {
        // Each blend lasts 1 s and scrolls its texture 0.5 per second along X.
        return new BlendTransitions.Blending {
            _Material = new Material(""),
            _StartWaitLength = wait,
            _StartFadeDirection = direction,
            _StartAlpha = alpha,
            _TransitionLength = 1f,
            _EnableScrolling = true,
            _ScrollSpeed = new Vector2(0.5f, 0f)
        };
    }

    [Fact]
    public void BlendTransitionsFadeTheirMaterialsInTurn()
    {
        BlendTransitions blends = new GameObject("Blends").AddComponent<BlendTransitions>();
        BlendTransitions.Blending first = Blend(0f, TransitionDirection.Out, 1f);
        // The second waits 1 s and then fades in from 0, while quick's fade takes only 0.5 s.
        BlendTransitions.Blending second = Blend(1f, TransitionDirection.In, 0f);
        BlendTransitions.Blending quick = Blend(0f, TransitionDirection.Out, 1f);
        quick._TransitionLength = 0.5f;
        blends._Blends = new[] { first, second, quick };
        // Kept to show that the waiting blend's material is untouched during its wait.
        Color unset = second._Material.color;

        Host.Run(0.5f);
        // Halfway through its fade out, the first is at alpha about 0.5, and its offset is 0.5 *
        // 0.5 = 0.25.
        Assert.InRange(first._Material.color.a, 0.45f, 0.55f);
        Assert.InRange(first._Material.mainTextureOffset.x, 0.22f, 0.27f);
        Assert.Equal(unset, second._Material.color);

        // The first reaches its out target and turns back in; the second has started fading in.
        Host.Run(1f);
        Assert.Equal(TransitionDirection.In, first._CurrentDirection);
        Assert.InRange(first._Material.color.a, 0.35f, 0.55f);
        Assert.InRange(second._Material.color.a, 0.4f, 0.55f);
        // A fade that lands on its target exactly turns back too.
        Assert.InRange(quick._Material.color.a, 0.01f, 0.99f);

        // Scrolling restarts from zero after one texture width.
        Host.Run(0.6f);
        // At 2.1 s the offset would be 1.05, but it has wrapped to about 0.05.
        Assert.InRange(first._Material.mainTextureOffset.x, 0f, 0.1f);
    }
}
