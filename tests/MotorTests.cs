/*
 * Drives the first-person controller, the graph-following walker, the thief and the home owner
 * through simulated frames, then checks where they end up, how fast they move and which way they
 * face. Each test builds its scene from plain game objects and boxes. It then alternates
 * Host.SetKey, Host.MoveMouse, Host.Step and Host.Run with range asserts, because positions and
 * angles come out of stepped physics rather than exact arithmetic. The helpers share one layout: a
 * 40 m floor whose top is at y = 0, with the player or walker placed so its controller's bottom
 * sits 0.02 m above it.
 */
using UnityEngine;
using Xunit;
using static TestScene;

public class MotorTests
{
    /// <summary>
    /// Runs before each test, so every test builds its scene on a reset host.
    /// </summary>
    public MotorTests() { Host.Reset(); }

    /// <summary>
    /// Takes a centre and a full size on an unscaled box, so Box((0, -0.5, 0), (40, 1, 40)) spans y
    /// -1 to 0 and makes a floor with its top at 0.
    /// </summary>
    private static BoxCollider Box(Vector3 position, Vector3 size)
    {
        BoxCollider box = new GameObject("Box").AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = size;
        return box;
    }

    /// <summary>A floor with its top at y = 0 and a first-person player standing on it facing +X.</summary>
    private static FPSController MakePlayer(out Camera camera)
    {
        Box(new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
        GameObject go = new GameObject("Player");
        // A default CharacterController is 2 m tall and centred on the transform, so y = 1.02
        // leaves its bottom 0.02 m above the floor; the tests run a few frames before measuring.
        go.transform.position = new Vector3(0f, 1.02f, 0f);
        // Yaw 90 makes forward +X and right -Z, which the walking asserts rely on.
        go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        go.AddComponent<CharacterController>();
        camera = new GameObject("Camera").AddComponent<Camera>();
        camera.transform.parent = go.transform;
        // Pitch is read off this camera's forward vector, so it must start level.
        camera.transform.localPosition = new Vector3(0f, 0.8f, 0f);
        camera.transform.localRotation = Quaternion.identity;
        FPSController controller = go.AddComponent<FPSController>();
        go.AddComponent<FPSInput>();
        return controller;
    }

    /// <summary>
    /// Presses the key for the given time, releases it, then steps one more frame so the release is
    /// seen before the caller measures.
    /// </summary>
    private static void Hold(KeyCode key, float seconds)
    {
        Host.SetKey(key, true);
        Host.Run(seconds);
        Host.SetKey(key, false);
        Host.Step();
    }

    [Fact]
    public void PlayerWalksRelativeToFacingTurnsWithMouseAndLooksUp()
    {
        FPSController player = MakePlayer(out Camera camera);
        Transform t = player.transform;
        // Lets the player settle on the floor before the start position is taken.
        Host.Run(0.2f);
        Vector3 start = t.position;

        // Facing +X, one second of W should carry him about 3 m along X, with the 2.5 lower bound
        // allowing for acceleration, and without drift in Z or height.
        Hold(KeyCode.W, 1f);
        Assert.InRange(t.position.x - start.x, 2.5f, 3.1f);
        Assert.InRange(t.position.z - start.z, -0.01f, 0.01f);
        Assert.InRange(t.position.y, start.y - 0.02f, start.y + 0.02f);

        // The extra half second lets him come to rest before strafing is measured.
        Host.Run(0.5f);
        start = t.position;
        // D strafes right, which is -Z for a player facing +X.
        Hold(KeyCode.D, 1f);
        Assert.InRange(start.z - t.position.z, 2.5f, 3.1f);

        // A 0.2 mouse move on X turns the yaw from 90 to about 93 degrees.
        Host.MoveMouse(0.2f, 0f);
        Host.Run(0.1f);
        Assert.InRange(t.eulerAngles.y, 92.9f, 93.1f);

        // A mouse move of 2 on Y pitches the camera up until forward.y is about 0.5, which is
        // about 30 degrees since sin 30 = 0.5.
        Host.MoveMouse(0f, 2f);
        Host.Step();
        Assert.InRange(camera.transform.forward.y, 0.49f, 0.51f);
    }

    [Fact]
    public void PlayerAcceleratesToSpeedAndIsStoppedByAWall()
    {
        FPSController player = MakePlayer(out _);
        // The wall is 1 m thick and centred at x = 3, so its near face is at x = 2.5, across the
        // player's path along +X.
        Box(new Vector3(3f, 1f, 0f), new Vector3(1f, 2f, 4f));
        Host.Run(0.2f);

        Host.SetKey(KeyCode.W, true);
        // After 0.05 s the speed is only part way up; by 0.35 s it has reached full.
        Host.Run(0.05f);
        Assert.InRange(player.movement.normalizedSpeed, 0.1f, 0.9f);
        Host.Run(0.3f);
        Assert.InRange(player.movement.normalizedSpeed, 0.99f, 1.01f);

        Host.Run(2f);
        // W is still held, but the wall stops his centre about half a metre short of its face, and
        // normalizedSpeed drops to 0, so the speed follows actual movement rather than the key.
        Assert.InRange(player.transform.position.x, 1.9f, 2f);
        Assert.Equal(0f, player.movement.normalizedSpeed, 2);
    }

    [Fact]
    public void TurningIsCappedAtTurnSpeedPitchIsClampedAndDiagonalsAreNoFaster()
    {
        FPSController player = MakePlayer(out Camera camera);
        Host.Run(0.2f);

        // With turning capped at 60 degrees per second, a mouse move ten times the earlier 0.2
        // only turns the yaw by about one degree.
        player.turner.turnSpeed = 60f;
        Host.MoveMouse(2f, 0f);
        Host.Run(0.1f);
        Assert.InRange(player.transform.eulerAngles.y, 90.9f, 91.1f);

        // A large upward move is clamped: forward.y of about 0.866 is sin 60, so the pitch stops
        // near 60 degrees.
        Host.MoveMouse(0f, 10f);
        Host.Step();
        Assert.InRange(camera.transform.forward.y, 0.86f, 0.87f);

        // W and D together must not go past full speed; normalizedSpeed stays at 1 instead of
        // growing by the diagonal.
        Host.SetKey(KeyCode.W, true);
        Host.SetKey(KeyCode.D, true);
        Host.Run(0.5f);
        Assert.InRange(player.movement.normalizedSpeed, 0.99f, 1.01f);
    }

    /// <summary>A walker standing on the floor at the origin facing +Z, on a graph from the origin
    /// to (4, 0) and on to (4, 4), headed for the last node.</summary>
    private static AIGraphMovement MakeWalker()
    {
        Box(new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
        GameObject graphObject = new GameObject("MotorGraph");
        // The graph object stays inactive until its nodes and connections are set, so its
        // components are only enabled on a complete graph.
        graphObject.SetActive(false);
        Vector3[] points = { new Vector3(0f, 1f, 0f), new Vector3(4f, 1f, 0f), new Vector3(4f, 1f, 4f) };
        AINode[] nodes = new AINode[points.Length];
        for (int i = 0; i < points.Length; i++) {
            nodes[i] = new GameObject("Node" + i).AddComponent<AIWaypoint>();
            nodes[i].transform.parent = graphObject.transform;
            nodes[i].transform.position = points[i];
        }
        AIGraph graph = graphObject.AddComponent<AIGraph>();
        // Chains node 0 to node 1 to node 2, so the route to the destination passes the corner at
        // (4, 0).
        Host.SetField(graph, "_connections", new[] {
            new AIGraph.Connection { node1 = nodes[0], node2 = nodes[1] },
            new AIGraph.Connection { node1 = nodes[1], node2 = nodes[2] } });
        graphObject.SetActive(true);

        GameObject go = new GameObject("Walker");
        go.transform.position = new Vector3(0f, 1.02f, 0f);
        go.AddComponent<CharacterController>();
        AIGraphMovement walker = go.AddComponent<AIGraphMovement>();
        Host.SetField(walker, "_graph", graph);
        Host.SetField(walker, "_destination", points[2]);
        walker.speed = 2f;
        // At 90 degrees per second, the quarter turn from +Z to +X takes about one second.
        walker.turnSpeed = 90f;
        return walker;
    }

    [Fact]
    public void WalkerTurnsTowardEachNodeBeforeWalkingThereAtSpeed()
    {
        AIGraphMovement walker = MakeWalker();
        Transform t = walker.transform;

        // Half a second into the turn he is at about 45 degrees and has not moved, so he turns
        // before walking.
        Host.Run(0.5f);
        Assert.InRange(t.eulerAngles.y, 43f, 47f);
        Assert.InRange(t.position.x, -0.01f, 0.01f);
        Assert.Equal(0f, walker.normalizedSpeed, 2);

        // At 1.5 s the turn is finished and he walks at his speed of 2 m/s.
        Host.Run(1f);
        Assert.InRange(t.eulerAngles.y, 89.9f, 90.1f);
        Assert.InRange(walker.velocity.magnitude, 1.95f, 2.05f);
        Assert.InRange(walker.normalizedSpeed, 0.97f, 1.03f);

        // After 1.5 s more at 2 m/s he is near x = 3 and already turning toward +Z for the last
        // leg, so his yaw lies between 0 and 90.
        Host.Run(1.5f);
        Assert.InRange(t.position.x, 2.9f, 3.1f);
        Assert.InRange(t.eulerAngles.y, 0.1f, 89.9f);
        Assert.InRange(t.position.z, -0.1f, 0.1f);

        // He ends facing the last node and stopped between 0.85 and 1 m short of it horizontally.
        Host.Run(4f);
        Vector3 last = new Vector3(4f, t.position.y, 4f);
        Assert.True(walker.IsFacing(last));
        Assert.InRange(Vector3.Distance(t.position, last), 0.85f, 1f);
        Assert.Equal(0f, walker.normalizedSpeed, 2);

        // Arrived (the destination is 1 m above the floor): turned away, he stays put.
        walker.transitionDistance = 0.5f;
        // Yaw -90 faces -X, directly away from the last node.
        t.rotation = Quaternion.Euler(0f, -90f, 0f);
        Host.Run(2f);
        Assert.InRange(Vector3.Distance(t.position, last), 0.85f, 1f);
    }

    /// <summary>The thief standing at the origin facing +Z with his HUD, and the House with its
    /// owner spawner, loaded as a level; a wall stands 3 m to his right.</summary>
    private static House MakeThiefLevel(out ThiefController thief, out Animator animator)
    {
        Host.DefineTag(Tags.HomeOwner);
        ThiefGUI.WillShowHints = false;
        ThiefController t = null;
        Animator a = null;
        House house = null;
        // LoadScene(0) runs this callback, so the level's objects are made during a load, and the
        // captured locals are filled only after LoadScene returns.
        Host.RegisterScene(0, () => {
            Box(new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
            // This wall is 1 m thick and centred at x = 3.5, so its near face is at x = 3.
            Box(new Vector3(3.5f, 1f, 0f), new Vector3(1f, 2f, 40f));
            GameObject gui = new GameObject("HUD");
            // The HUD stays inactive while its ten GUIText fields are set, so ThiefGUI is enabled
            // with all of them present.
            gui.SetActive(false);
            ThiefGUI hud = gui.AddComponent<ThiefGUI>();
            foreach (string text in new[] { "_actionText", "_pausedText", "_failedText", "_failedMessage", "_retryText",
                "_checklistHint", "_torchHint", "_interactHint", "_moveHint", "_runHint" }) {
                Host.SetField(hud, text, new GameObject(text).AddComponent<GUIText>());
            }
            gui.SetActive(true);

            GameObject go = new GameObject("Thief");
            go.tag = Tags.Player;
            go.transform.position = new Vector3(0f, 1.02f, 0f);
            go.AddComponent<CharacterController>();
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.parent = go.transform;
            camera.transform.localPosition = new Vector3(0f, 0.8f, 0f);
            GameObject model = new GameObject("Model");
            model.transform.parent = go.transform;
            a = model.AddComponent<Animator>();
            Add<Health>(go, "_points", 3f);
            t = Add<ThiefController>(go, "_checklist", new ThiefController.Checklist {
                checklistPrefab = Host.CreatePrefab("Checklist"), lookAtPoint = camera.transform, pocketPoint = go.transform },
                "_death", new ThiefController.Death { modelRenderer = model.AddComponent<Renderer>() });
            // Pins the forward top speed to walkSpeed; the walking asserts expect about 2.5 m/s.
            t.movement.movement.maxForwardSpeed = t.walkSpeed;
            // 720 degrees per second keeps the turn cap out of the way of the mouse-turning
            // checks.
            t.turner.turnSpeed = 720f;
            go.AddComponent<ThiefInput>();

            HomeOwnerSpawner spawner = Add<HomeOwnerSpawner>(new GameObject("Spawner"),
                "_arrivalSequence", new GameObject("Arrival").AddComponent<AudioSequencer>());
            house = Add<House>(new GameObject("House"), "_ownerSpawner", spawner);
        });
        Host.LoadScene(0);
        // One step after loading lets the level's components start before the caller acts.
        Host.Step();
        thief = t;
        animator = a;
        return house;
    }

    [Fact]
    public void ThiefWalksRunsAndTurnsWithKeysAndMouseAndPauseHoldsHim()
    {
        House house = MakeThiefLevel(out ThiefController thief, out Animator animator);
        Transform t = thief.transform;

        Host.SetKey(KeyCode.W, true);
        Host.Run(0.5f);
        // Walking along +Z at about 2.5 m/s sets the animator's speed parameter to about 1.
        Assert.InRange(thief.movement.velocity.z, 2.45f, 2.55f);
        Assert.InRange(animator.GetFloat(ThiefController.SpeedID), 0.98f, 1.02f);
        // Holding shift raises the speed to about 3.5 m/s, and releasing it drops back to walking.
        Host.SetKey(KeyCode.LeftShift, true);
        Host.Run(0.5f);
        Assert.InRange(thief.movement.velocity.z, 3.45f, 3.55f);
        Host.SetKey(KeyCode.LeftShift, false);
        Host.Run(0.5f);
        Assert.InRange(thief.movement.velocity.z, 2.45f, 2.55f);
        Host.SetKey(KeyCode.W, false);

        // Twelve moves of 0.5 turn him from 0 to 90 degrees, which is about 15 degrees per unit of
        // mouse.
        for (int i = 0; i < 12; i++) {
            Host.MoveMouse(0.5f, 0f);
            Host.Step();
        }
        Host.Step();
        Assert.InRange(t.eulerAngles.y, 89.9f, 90.1f);

        Vector3 start = t.position;
        // Facing +X, A strafes left, which is +Z.
        Host.SetKey(KeyCode.A, true);
        Host.Run(0.5f);
        Assert.InRange(t.position.z - start.z, 1f, 1.3f);
        Assert.InRange(t.position.x - start.x, -0.01f, 0.01f);
        Host.SetKey(KeyCode.A, false);
        Host.SetKey(KeyCode.W, true);
        // Walking toward the wall face at x = 3, he stops with his centre at about 2.5.
        Host.Run(2f);
        Assert.InRange(t.position.x, 2.45f, 2.5f);

        Host.SetKey(KeyCode.W, false);
        Host.SetKey(KeyCode.S, true);
        // S stays held and the mouse keeps moving before the pause, so the pause is checked while
        // input is active.
        for (int i = 0; i < 30; i++) {
            Host.MoveMouse(0.1f, 0f);
            Host.Step();
        }
        // While paused, neither the held key nor a new mouse move changes his position or yaw.
        house.DoPause();
        start = t.position;
        float yaw = t.eulerAngles.y;
        Host.MoveMouse(0.5f, 0f);
        Host.Run(0.5f);
        Assert.Equal(start, t.position);
        Assert.Equal(yaw, t.eulerAngles.y);

        // After unpausing, the held S backs him away from the wall by more than 0.5 m in half a
        // second.
        house.DoUnpause();
        Host.Run(0.5f);
        Assert.True(t.position.x < start.x - 0.5f);
    }

    [Fact]
    public void WalkerJumpsAboutJumpHeightAndLandsOnce()
    {
        Box(new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
        GameObject go = new GameObject("Walker");
        // With center (0, 1, 0), the default 2 m capsule's bottom is at the transform, so y = 0.02
        // puts the feet just above the floor.
        go.transform.position = new Vector3(0f, 0.02f, 0f);
        go.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        AIGraphMovement walker = go.AddComponent<AIGraphMovement>();
        int jumping = 0, landed = 0, ledges = 0;
        walker.OnJumping += m => jumping++;
        walker.OnLanded += m => landed++;
        walker.OnDetectJump += m => ledges++;
        // Standing on the floor from the start does not count as a landing.
        Host.Run(0.5f);
        Assert.Equal(0, landed);

        walker.Jump();
        float top = 0f;
        // 120 frames cover the whole jump, and the highest y reached is tracked over them.
        for (int i = 0; i < 120; i++) {
            Host.Step();
            top = Mathf.Max(top, go.transform.position.y);
        }
        // The peak is about 1 m, with exactly one landing, no ledge detection, and the walker back
        // on the floor.
        Assert.InRange(top, 0.9f, 1.02f);
        Assert.Equal(1, landed);
        Assert.Equal(0, ledges);
        Assert.InRange(go.transform.position.y, 0f, 0.02f);
        // OnJumping must not fire again once landed, so its count is held fixed from here.
        int jumpSteps = jumping;
        Host.Run(0.5f);
        Assert.Equal(jumpSteps, jumping);
        Assert.InRange(go.transform.position.y, 0f, 0.02f);
    }

    [Fact]
    public void OwnersAnimatorSpeedFollowsHisNormalizedSpeedAtOnePerSecond()
    {
        Box(new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
        GameObject graphObject = new GameObject("OwnerGraph");
        graphObject.SetActive(false);
        GameObject node = new GameObject("Far");
        node.transform.parent = graphObject.transform;
        // A single waypoint 8 m ahead along +Z for the owner to walk toward.
        node.transform.position = new Vector3(0f, 1f, 8f);
        node.AddComponent<AIWaypoint>();
        AIGraph graph = graphObject.AddComponent<AIGraph>();
        graphObject.SetActive(true);

        GameObject go = new GameObject("Owner");
        go.SetActive(false);
        go.transform.position = new Vector3(0f, 1.02f, 0f);
        go.AddComponent<CharacterController>();
        Animator animator = go.AddComponent<Animator>();
        Host.SetField(go.AddComponent<AIGraphMovement>(), "_graph", graph);
        Host.SetField(go.AddComponent<HomeOwner>(), "_detector", go.AddComponent<AIDetector>());
        go.SetActive(true);

        // He is at full speed by 0.5 s, but the animator's speed is only about 0.5 because it
        // follows normalizedSpeed at one unit per second.
        Host.Run(0.5f);
        Assert.InRange(go.GetComponent<AIGraphMovement>().normalizedSpeed, 0.99f, 1.01f);
        Assert.InRange(animator.GetFloat(ThiefController.SpeedID), 0.45f, 0.52f);
        // By 1.5 s the animator has caught up to 1.
        Host.Run(1f);
        Assert.InRange(animator.GetFloat(ThiefController.SpeedID), 0.99f, 1.01f);
        // By 4 s he has stopped, and the animator's speed is falling toward 0 at the same rate, so
        // it lies somewhere below 0.9.
        Host.Run(2.5f);
        Assert.Equal(0f, go.GetComponent<AIGraphMovement>().normalizedSpeed, 2);
        Assert.InRange(animator.GetFloat(ThiefController.SpeedID), 0f, 0.9f);
    }
}
