/*
 * Drives camera and look components through the Host, which sets keys, mouse buttons, mouse motion
 * and cursor position and advances frames with Step or time with Run. Each test builds objects,
 * changes the inputs, steps, then checks transforms with Near, cursor lock through
 * Screen.lockCursor, or component state. Private fields with no public setter are written with
 * Host.SetField, in some cases on an inactive object that is activated afterwards.
 * CameraFollowTests and BillboardTests cover the follow rig pulling in before walls and billboards
 * turning toward the main camera.
 */
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>Cameras and looking: free flight, mouse and key look, cursor lock, shake, turntable, cull distances, constraints.</summary>
public class CameraTests
{
    /// <summary>
    /// Host.Reset runs before every test because the Host is static and would otherwise carry the
    /// previous test's state.
    /// </summary>
    public CameraTests() { Host.Reset(); }

    /// <summary>
    /// Holds the key for the given number of frames, then releases it and runs one more frame, so a
    /// caller sees the effect of exactly that many held steps.
    /// </summary>
    private static void Hold(KeyCode key, int frames)
    {
        Host.SetKey(key, true);
        for (int i = 0; i < frames; i++) {
            Host.Step();
        }
        Host.SetKey(key, false);
        Host.Step();
    }

    [Fact]
    public void FreeCameraFliesAlongItsOwnAxesOnWasd()
    {
        GameObject go = new GameObject("Free");
        FreeCamera free = go.AddComponent<FreeCamera>();
        free._MoveSpeed = 3f;
        Assert.NotNull(go.GetComponent<Camera>());
        Assert.NotNull(go.GetComponent<MouseLookPlus>());
        // A yaw of 90 degrees makes local forward world +x and local right world -z, so W must
        // move along +x and D along -z. The expected 3 units for 60 held frames and 1.5 for 30
        // show distance scaling with time held at _MoveSpeed 3.
        go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        Hold(KeyCode.W, 60);
        Near(new Vector3(3f, 0f, 0f), go.transform.position, 0.01f);
        Hold(KeyCode.D, 30);
        Near(new Vector3(3f, 0f, -1.5f), go.transform.position, 0.01f);

        // Opposite keys cancel.
        Host.SetKey(KeyCode.A, true);
        // With A and D both down, half a second must leave the position where D left it.
        Host.SetKey(KeyCode.D, true);
        Host.Run(0.5f);
        Near(new Vector3(3f, 0f, -1.5f), go.transform.position, 0.01f);
    }

    [Fact]
    public void MouseLookTurnsFromTheMouseAndClampsPitch()
    {
        MouseLookPlus look = new GameObject("Look").AddComponent<MouseLookPlus>();
        // The expected angles imply 15 degrees per unit of mouse motion: x of 2 yaws to 30, and y
        // of 1 pitches up to -15, which the Euler angles show as 345.
        Host.MoveMouse(2f, 1f);
        Host.Step();
        Near(new Vector3(345f, 30f, 0f), look.transform.localEulerAngles);

        // Ten more units up would take pitch to -165, but the expected 300, that is -60, shows the
        // pitch clamped at 60 degrees upward.
        Host.MoveMouse(0f, 10f);
        Host.Step();
        Near(new Vector3(300f, 30f, 0f), look.transform.localEulerAngles);

        // With _InvertX set, x of 1 yaws back by 15, from 30 to 15.
        look._InvertX = true;
        Host.MoveMouse(1f, 0f);
        Host.Step();
        Near(new Vector3(300f, 15f, 0f), look.transform.localEulerAngles);

        // A set pitch holds through the next frame.
        look.SetPitch(10f);
        Host.Step();
        Near(new Vector3(10f, 15f, 0f), look.transform.localEulerAngles);
    }

    [Fact]
    public void LookWaitsForTheCursorLockWhenAsked()
    {
        MouseLookPlus look = new GameObject("Look").AddComponent<MouseLookPlus>();
        // The first move comes before the cursor is locked, so no rotation is expected; the same
        // move after Screen.lockCursor is set yaws by 30.
        look._lookOnScreenLockOnly = true;
        Host.MoveMouse(2f, 0f);
        Host.Step();
        Near(Vector3.zero, look.transform.localEulerAngles);

        Screen.lockCursor = true;
        Host.MoveMouse(2f, 0f);
        Host.Step();
        Near(new Vector3(0f, 30f, 0f), look.transform.localEulerAngles);
    }

    [Fact]
    public void LookPlusTurnsFromTheArrowKeys()
    {
        LookPlus look = new GameObject("Look").AddComponent<LookPlus>();
        look._InputMethod = LookPlus.InputMethods.Keyboard;
        // Four held frames of the right arrow give 30 degrees of yaw; two of the up arrow pitch up
        // 15, giving 345.
        Hold(KeyCode.RightArrow, 4);
        Near(new Vector3(0f, 30f, 0f), look.transform.localEulerAngles);
        Hold(KeyCode.UpArrow, 2);
        Near(new Vector3(345f, 30f, 0f), look.transform.localEulerAngles);
        // SetPitch replaces the pitch and keeps the 30 degree yaw, and the following frame must
        // not undo it.
        look.SetPitch(10f);
        Host.Step();
        Near(new Vector3(10f, 30f, 0f), look.transform.localEulerAngles);
    }

    [Fact]
    public void LookPlusTurnsByTheCursorsDistanceFromCentre()
    {
        LookPlus look = new GameObject("Look").AddComponent<LookPlus>();
        look._InputMethod = LookPlus.InputMethods.CenterMouse;
        look.axes = LookPlus.RotationAxes.AxisX;
        // Cursor positions are measured from the horizontal screen centre, so the test holds for
        // any screen width the Host reports.
        float centre = Screen.width * 0.5f;

        // Within the inner radius nothing turns; half way across the band half the rate; past the outer, full.
        Host.mousePosition = new Vector3(centre + 5f, 100f, 0f);
        Host.Step();
        Near(Vector3.zero, look.transform.localEulerAngles);
        // 80 pixels right gives 7.5 degrees, half the 15 a step turns once past the outer radius;
        // 300 pixels left then turns by -15, from 7.5 to -7.5, which is 352.5.
        Host.mousePosition = new Vector3(centre + 80f, 100f, 0f);
        Host.Step();
        Near(new Vector3(0f, 7.5f, 0f), look.transform.localEulerAngles);
        Host.mousePosition = new Vector3(centre - 300f, 100f, 0f);
        Host.Step();
        Near(new Vector3(0f, 352.5f, 0f), look.transform.localEulerAngles);

        // Off the screen it stops.
        Host.mousePosition = new Vector3(-20f, 100f, 0f);
        Host.Step();
        Near(new Vector3(0f, 352.5f, 0f), look.transform.localEulerAngles);

        // Both axes: up and right turns both; then right alone yaws without rolling the pitch.
        look.axes = LookPlus.RotationAxes.AxisXAndY;
        // Up and right of centre by 300 each turns both axes a full step: yaw 352.5 + 15 wraps to
        // 7.5 and pitch goes up to 345. At the vertical centre only yaw changes, to 22.5, and the
        // pitch stays at 345.
        Host.mousePosition = new Vector3(centre + 300f, Screen.height * 0.5f + 300f, 0f);
        Host.Step();
        Near(new Vector3(345f, 7.5f, 0f), look.transform.localEulerAngles);
        Host.mousePosition = new Vector3(centre + 300f, Screen.height * 0.5f, 0f);
        Host.Step();
        Near(new Vector3(345f, 22.5f, 0f), look.transform.localEulerAngles);
    }

    /// <summary>
    /// Presses a mouse button for one frame and releases it on the next, two frames in all.
    /// </summary>
    private static void Click(int button)
    {
        Host.SetMouseButton(button, true);
        Host.Step();
        Host.SetMouseButton(button, false);
        Host.Step();
    }

    [Fact]
    public void MouseLockLocksOnClickAndFreesOnItsKey()
    {
        MouseLockBehaviour mouseLock = new GameObject("Lock").AddComponent<MouseLockBehaviour>();
        mouseLock._Enabled = true;
        Click(1);
        Assert.True(Screen.lockCursor);

        // Escape frees the lock on release: while it is held the cursor stays locked, and only the
        // frame after it goes up unlocks it.
        Host.SetKey(KeyCode.Escape, true);
        Host.Step();
        Assert.True(Screen.lockCursor);
        Host.SetKey(KeyCode.Escape, false);
        Host.Step();
        Assert.False(Screen.lockCursor);
    }

    [Fact]
    public void DoublePressLockNeedsTwoQuickClicks()
    {
        MouseLockBehaviour mouseLock = new GameObject("Lock").AddComponent<MouseLockBehaviour>();
        mouseLock._Enabled = true;
        mouseLock._DoublePress = true;
        // Clicks a second apart must not lock; the lock needs the third click, which comes 0.2
        // seconds plus Click's two frames after the second.
        Host.Run(1f);
        Click(0);
        Assert.False(Screen.lockCursor);
        Host.Run(1f);
        Click(0);
        Assert.False(Screen.lockCursor);
        Host.Run(0.2f);
        Click(0);
        Assert.True(Screen.lockCursor);
    }

    [Fact]
    public void ShakerShakesForItsLengthThenSettlesAndSwitchesOff()
    {
        GameObject go = new GameObject("Camera");
        go.transform.localPosition = new Vector3(1f, 2f, 3f);
        CameraShaker shaker = go.AddComponent<CameraShaker>();
        // One frame runs before Shake with the object at (1, 2, 3), the rest position it must
        // wander from and return to.
        Host.Step();
        shaker.Shake(0.5f, true);

        float furthest = 0f;
        for (int i = 0; i < 30; i++) {
            Host.Step();
            furthest = Mathf.Max(furthest, Vector3.Distance(go.transform.localPosition, new Vector3(1f, 2f, 3f)));
        }
        // Over 30 frames the offset must reach at least 0.01 but stay within 0.18 of rest.
        Assert.InRange(furthest, 0.01f, 0.18f);

        // Another half second passes the 0.5 shake length, after which the shaker has disabled
        // itself and the object is back within 0.02 of rest.
        Host.Run(0.5f);
        Assert.False(shaker.enabled);
        Near(new Vector3(1f, 2f, 3f), go.transform.localPosition, 0.02f);
    }

    [Fact]
    public void TurntableCirclesItsCentreLookingAtIt()
    {
        CameraTurntable turntable = new GameObject("Turntable").AddComponent<CameraTurntable>();
        turntable._center = new Vector3(5f, 0f, 0f);
        turntable._turnSpeed = 90f;
        // After one second at 90 degrees a second the object sits at (25, 10, 0), 20 from the
        // centre across and 10 above it, and its forward is the centre minus its position, (-20,
        // -10, 0), normalized.
        Host.Run(1f);

        Near(new Vector3(25f, 10f, 0f), turntable.transform.position, 0.05f);
        Near(new Vector3(-20f, -10f, 0f).normalized, turntable.transform.forward, 0.01f);
    }

    [Fact]
    public void CullDistancesGoToTheNamedLayersAndSkipUnknownNames()
    {
        Host.DefineLayer(8, "Far");
        Host.DefineLayer(9, "Mid");
        CameraCullDistances cull = new GameObject("Camera").AddComponent<CameraCullDistances>();
        // No layer is named Nowhere, so its distance of 1 lands nowhere; layers 8 and 9 take 500
        // and 50, and layer 0 keeps 0.
        cull._Layers.Add(new CameraCullDistances.Layer { _LayerName = "Far", _FarDistance = 500f });
        cull._Layers.Add(new CameraCullDistances.Layer { _LayerName = "Nowhere", _FarDistance = 1f });
        cull._Layers.Add(new CameraCullDistances.Layer { _LayerName = "Mid", _FarDistance = 50f });
        Host.Step();

        float[] distances = cull.GetComponent<Camera>().layerCullDistances;
        Assert.Equal(500f, distances[8]);
        Assert.Equal(50f, distances[9]);
        Assert.Equal(0f, distances[0]);
    }

    private static ParentConstraint MakeConstraint(ConstraintUpdateMethods method, out Transform target)
    {
        target = new GameObject("Target").transform;
        GameObject go = new GameObject("Follower");
        // The object stays inactive while the private target and update method are set, so the
        // component becomes active with both in place; the target moves afterwards, leaving the
        // follower at the origin until its update runs.
        go.SetActive(false);
        ParentConstraint constraint = go.AddComponent<ParentConstraint>();
        Host.SetField(constraint, "_target", target);
        Host.SetField(constraint, "_updateMethod", method);
        go.SetActive(true);
        target.position = new Vector3(1f, 2f, 3f);
        target.rotation = Quaternion.Euler(0f, 90f, 0f);
        return constraint;
    }

    [Fact]
    public void ParentConstraintFollowsItsTargetWithItsOffsets()
    {
        ParentConstraint constraint = MakeConstraint(ConstraintUpdateMethods.Late, out Transform target);
        Host.Step();
        Near(target.position, constraint.transform.position);
        Near(target.forward, constraint.transform.forward);

        // With maintainOffset on, the point offset lifts the follower one unit to (1, 3, 3), and
        // the 90 degree rotation offset adds to the target's 90 degree yaw, 180 in all, so forward
        // is Vector3.back.
        constraint.maintainOffset = true;
        constraint.pointOffset = new Vector3(0f, 1f, 0f);
        constraint.rotationOffset = new Vector3(0f, 90f, 0f);
        Host.Step();
        Near(new Vector3(1f, 3f, 3f), constraint.transform.position);
        Near(Vector3.back, constraint.transform.forward);
    }

    [Fact]
    public void TransformConstraintSitsAtTheMeanOfItsTargetsWithTheirOffsets()
    {
        TransformConstraint constraint = new GameObject("Held").AddComponent<TransformConstraint>();
        Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
        a.position = new Vector3(2f, 0f, 0f);
        b.position = new Vector3(0f, 4f, 0f);
        // One target with no offset puts the constraint on it; adding b at (0, 4, 0) with offset
        // (0, 0, 2) gives the mean of (2, 0, 0) and (0, 4, 2), which is (1, 2, 1).
        constraint.AddTarget(a, Vector3.zero);
        Host.Step();
        Near(a.position, constraint.transform.position);

        constraint.AddTarget(b, new Vector3(0f, 0f, 2f));
        Host.Step();
        Near(new Vector3(1f, 2f, 1f), constraint.transform.position);
    }

    [Fact]
    public void ParentConstraintMovesOnlyInItsChosenPhase()
    {
        ParentConstraint fixedStep = MakeConstraint(ConstraintUpdateMethods.Fixed, out Transform fixedTarget);
        ParentConstraint user = MakeConstraint(ConstraintUpdateMethods.User, out Transform userTarget);

        // The Fixed follower is still at the origin after the first 0.01 second frame and has
        // reached its target after the second.
        Host.Step(0.01f);
        Near(Vector3.zero, fixedStep.transform.position);
        Host.Step(0.01f);
        Near(fixedTarget.position, fixedStep.transform.position);

        // The User follower stays put through a tenth of a second of frames and moves only when
        // UserUpdate is called.
        Host.Run(0.1f);
        Near(Vector3.zero, user.transform.position);
        user.UserUpdate();
        Near(userTarget.position, user.transform.position);
    }
}

public class CameraFollowTests
{
    public CameraFollowTests() { Host.Reset(); }

    /// <summary>
    /// Builds a MainCamera-tagged camera, a target and a CameraController aimed at it with a layer
    /// mask of -1, every bit set, so its casts see all layers.
    /// </summary>
    private static CameraController MakeRig(out Transform target, out Transform eye)
    {
        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        eye = camera.transform;
        target = new GameObject("Thief").transform;
        CameraController rig = new GameObject("Rig").AddComponent<CameraController>();
        rig._target = target;
        rig._layerMask = -1;
        return rig;
    }

    /// <summary>
    /// A 10 by 10 wall 0.2 thick across the z axis with the given tag, so at z -3 its faces lie at
    /// -3.1 and -2.9.
    /// </summary>
    private static void Wall(Vector3 center, string tag)
    {
        GameObject wall = new GameObject("Wall");
        wall.tag = tag;
        wall.transform.position = center;
        wall.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 0.2f);
    }

    [Fact]
    public void CameraFollowsItsTargetOutToItsFurthestDistance()
    {
        CameraController rig = MakeRig(out Transform target, out Transform eye);
        Host.Run(1f);
        // Pitched down by the lower limit of 5 degrees, looking at head height.
        Vector3 behind = new Vector3(0f, 0.7f + 10f * Mathf.Sin(5f * Mathf.Deg2Rad), -10f * Mathf.Cos(5f * Mathf.Deg2Rad));
        Near(behind, eye.position, 0.02f);
        Near((new Vector3(0f, 0.7f, 0f) - eye.position).normalized, rig.forward, 0.01f);

        // Moving the target 5 along x must carry the settled camera by the same 5.
        target.position = new Vector3(5f, 0f, 0f);
        Host.Run(1f);
        Near(behind + new Vector3(5f, 0f, 0f), eye.position, 0.02f);
    }

    [Fact]
    public void CameraPullsInBeforeAWallButNotForThePlayer()
    {
        CameraController rig = MakeRig(out Transform target, out Transform eye);
        // A wall tagged Player between target and camera is ignored and the camera stays near its
        // full distance of 10; the Untagged wall at z -3 pulls it in front of the near face at
        // -2.9, still looking at the head point (0, 0.7, 0).
        Wall(new Vector3(0f, 0f, -6f), "Player");
        Host.Run(1f);
        Assert.InRange(eye.position.z, -10f, -9.9f);

        Wall(new Vector3(0f, 0f, -3f), "Untagged");
        Host.Run(1f);
        Assert.InRange(eye.position.z, -2.9f, -1.5f);
        Near((new Vector3(0f, 0.7f, 0f) - eye.position).normalized, eye.forward, 0.01f);
    }
}

public class BillboardTests
{
    public BillboardTests() { Host.Reset(); }

    [Fact]
    public void BillboardsTurnToFaceTheCamera()
    {
        // The camera stands at (10, 5, 0). The unshared billboard at the origin must face exactly
        // +x, toward the camera with the height dropped; the shared one takes the camera's
        // backward direction while _Flip is left as it is, and its forward once _Flip is false.
        GameObject eye = new GameObject("Camera");
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();
        eye.transform.position = new Vector3(10f, 5f, 0f);
        eye.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        BillboardShare share = new GameObject("Share").AddComponent<BillboardShare>();
        BillboardTransform own = new GameObject("Own").AddComponent<BillboardTransform>();
        BillboardTransform shared = new GameObject("Shared").AddComponent<BillboardTransform>();
        shared._Shared = share;
        Host.Step();

        Assert.True(own.transform.forward == Vector3.right, own.transform.forward.ToString());
        Assert.True(shared.transform.forward == -eye.transform.forward, shared.transform.forward.ToString());

        share._Flip = false;
        Host.Step();
        Assert.True(shared.transform.forward == eye.transform.forward, shared.transform.forward.ToString());
    }
}
