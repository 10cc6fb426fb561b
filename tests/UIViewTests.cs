/*
 * These tests place buttons 10 units in front of a main camera at the origin, move the cursor
 * through Host.mousePosition and step frames, then check the events raised and the state each view
 * keeps. PointAt turns a world x on the button row into a screen x. SetButton changes the mouse
 * button and steps one frame so the change is seen. UIViewBehaviour moves are only queued until
 * StartAnimations runs them in game time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>UI views: UIElement/UIButton relay mouse messages, UIViewController tracks them, UIViewBehaviour animates.</summary>
public class UIViewTests
{
    /// <summary>
    /// Runs before each test: the host is reset and a camera tagged MainCamera is created, at the
    /// origin with its default 60° field of view.
    /// </summary>
    public UIViewTests()
    {
        Host.Reset();
        GameObject eye = new GameObject("Camera");
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();
    }

    /// <summary>A button with a collider, dx units right of the camera's view line, 10 ahead.</summary>
    private static UIButton Button(Transform parent, float dx, int id)
    {
        GameObject go = new GameObject("Button" + id);
        go.transform.parent = parent;
        go.transform.position = new Vector3(dx, 0f, 10f);
        go.AddComponent<BoxCollider>();
        UIButton button = go.AddComponent<UIButton>();
        button.id = id;
        return button;
    }

    /// <summary>Puts the cursor on the screen point that looks at x on the button row.</summary>
    private static void PointAt(float x)
    {
        // The screen point uses the camera's 60° vertical view: x / 10 is the tangent at depth 10,
        // dividing by the horizontal half-tangent maps it to -1..1, and that range is scaled to
        // pixels. For example, x = 0 gives the screen centre.
        float tanHalf = Mathf.Tan(30f * Mathf.Deg2Rad);
        float screenX = (x / 10f / (tanHalf * Screen.width / Screen.height) + 1f) * 0.5f * Screen.width;
        Host.mousePosition = new Vector3(screenX, Screen.height * 0.5f, 0f);
    }

    private static void SetButton(bool down)
    {
        Host.SetMouseButton(0, down);
        Host.Step();
    }

    [Fact]
    public void ButtonRelaysTheMouseMessagesAsEvents()
    {
        UIButton button = Button(null, 0f, 1);
        List<string> heard = new List<string>();
        button.MouseOver += e => heard.Add("over");
        button.MouseDown += e => heard.Add("down");
        button.MouseUp += e => heard.Add("up");
        button.MouseClick += e => heard.Add("click");
        button.MouseExit += e => heard.Add("exit");

        PointAt(0f);
        SetButton(true);
        SetButton(false);
        PointAt(20f);
        Host.Step();
        // "over" arrives on each frame the cursor is on the button, both at the press and at the
        // release; the click comes only from a release over it, and "exit" follows once the cursor
        // moves to x = 20.
        Assert.Equal(new[] { "over", "down", "over", "up", "click", "exit" }, heard);

        // Pressed on the button, released off it: up but no click.
        heard.Clear();
        PointAt(0f);
        SetButton(true);
        PointAt(20f);
        SetButton(false);
        // Leaving while pressed gives "exit" before "up", and no click follows.
        Assert.Equal(new[] { "over", "down", "exit", "up" }, heard);
    }

    [Fact]
    public void ViewControllerTracksHoveredAndSelectedElements()
    {
        UIViewController view = new GameObject("View").AddComponent<UIViewController>();
        UIButton left = Button(view.transform, -2f, 1);
        UIButton right = Button(view.transform, 2f, 2);
        UIElement highlighted = null, selected = null;
        view.OnHighlighted += e => highlighted = e;
        view.OnSelected += e => selected = e;

        // A point below and left of the screen hits no button, so nothing is highlighted.
        Host.mousePosition = new Vector3(-10f, -10f, 0f);
        Host.Step();
        Assert.Null(view.highlighted);

        PointAt(-2f);
        Host.Step();
        Assert.Same(left, view.highlighted);
        Assert.Same(left, highlighted);

        PointAt(2f);
        SetButton(true);
        SetButton(false);
        Assert.Same(right, view.highlighted);
        Assert.Same(right, view.selected);
        Assert.Same(right, selected);

        // Select takes a button id: 1 selects the left button, and the unknown id 7 leaves both
        // the selection and the last OnSelected value unchanged.
        view.Select(1);
        Assert.Same(left, view.selected);
        view.Select(7);
        Assert.Same(left, view.selected);
        Assert.Same(left, selected);
    }

    [Fact]
    public void ViewBehaviourPlaysItsQueuedMovesOverTheirLengths()
    {
        UIViewBehaviour view = new GameObject("Panel").AddComponent<UIViewBehaviour>();
        // MoveTo only queues the move, so after 0.5 s the panel has not left the origin.
        view.MoveTo(new Vector2(4f, 2f), 1f);
        Host.Run(0.5f);
        Assert.Equal(Vector3.zero, view.transform.position);

        view.StartAnimations();
        Host.Run(0.6f);
        Vector3 half = view.transform.position;
        // After 0.6 s of a 1 s move the panel is about halfway, with margin for frame steps. A y/x
        // ratio of 0.5 shows it travels straight from the origin toward (4, 2).
        Assert.InRange(half.x, 1.9f, 2.4f);
        Assert.InRange(half.y / half.x, 0.49f, 0.51f);

        // Stopped, it holds; started again, it goes on.
        view.StopAnimations();
        Host.Run(1f);
        Assert.Equal(half, view.transform.position);
        // The queued move finishes within 0.5 s of the restart, so the stopped time did not reset
        // its progress.
        view.StartAnimations();
        Host.Run(0.5f);
        Assert.True(Vector3.Distance(new Vector3(4f, 2f, 0f), view.transform.position) < 1e-3f);

        view.TransformTo(new Vector2(4f, 0f), 90f, 0.5f);
        Host.Run(0.3f);
        // TransformTo moves to (4, 0) while turning to 90°; 0.3 s into the 0.5 s move the angle
        // lies between 30° and 60°.
        Assert.InRange(view.transform.eulerAngles.z, 30f, 60f);
        Host.Run(0.3f);
        Assert.True(Vector3.Distance(new Vector3(4f, 0f, 0f), view.transform.position) < 1e-3f);
        Assert.Equal(90f, view.transform.eulerAngles.z, 3);

        // A move keeps the angle; a transform to angle 0 turns back.
        view.MoveTo(new Vector2(4f, 2f), 0.2f);
        Host.Run(0.3f);
        Assert.Equal(90f, view.transform.eulerAngles.z, 3);
        view.TransformTo(new Vector2(4f, 0f), 0f, 0.5f);
        Host.Run(0.6f);
        // DeltaAngle is used so that a reading of 360° also counts as 0°.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, view.transform.eulerAngles.z), 3);
    }
}
