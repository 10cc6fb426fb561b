/*
 * Drives the AI code through small scenes and checks what it produces. The constructor resets
 * Host, and each test then builds its objects inside a Scene callback and sets private serialized
 * fields by name with Host.SetField. It then advances the Host with Run or Step and asserts on
 * routes, positions, current states, logs or the controllers alive in the scene. The graph tests
 * share two helpers. MakeGraph lays out waypoints from coordinate arrays and joins them from index
 * pairs. Points reduces an AIPath to its nodes so that routes compare as plain arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>A controller with two data states, as HomeOwner registers and stores its own.</summary>
public class TestGuard : AIController
{
    /// <summary>
    /// The states' OnBegin, OnUpdate and OnEnd append to this log, so the state test can check the
    /// order in which a state change made inside OnUpdate runs them.
    /// </summary>
    public readonly List<string> log = new List<string>();

    /// <summary>
    /// The state test overwrites these by name through Host.SetField, which gives its two guards
    /// different wait lengths.
    /// </summary>
    [SerializeField] Wait.Data _waiting = new Wait.Data();
    [SerializeField] Act.Data _acting = new Act.Data();

    protected override void Awake()
    {
        base.Awake();

        // Registration happens once per controller type, so the second TestGuard skips it.
        // StoreData still runs for every instance, and that is how each guard keeps its own Wait
        // and Act data.
        if (!IsRegistered(typeof(TestGuard))) {
            RegisterState<Wait>(typeof(TestGuard));
            RegisterState<Act>(typeof(TestGuard));
        }

        StoreData<Wait>(_waiting);
        StoreData<Act>(_acting);
    }

    public class Wait : AIDataState<TestGuard, Wait.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            public float length = 1f;
        }

        protected override void OnBegin(TestGuard controller, Data data) { controller.log.Add("begin wait"); }

        protected override void OnUpdate(TestGuard controller, Data data)
        {
            // stateTimer is compared with this guard's own length: 0.5 for the quick guard and 2
            // for the slow one in the state test.
            if (controller.stateTimer >= data.length) {
                // The test expects SetState to end Wait and begin Act before it returns, so the
                // log reads end wait, begin act, and only then wait left.
                controller.SetState<Act>();
                controller.log.Add("wait left");
            }
        }

        protected override void OnEnd(TestGuard controller, Data data) { controller.log.Add("end wait " + data.length); }
    }

    public class Act : AIDataState<TestGuard, Act.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            public int updates;
        }

        protected override void OnBegin(TestGuard controller, Data data) { controller.log.Add("begin act"); }
        /// <summary>
        /// Counts the updates Act receives after the switch. The state test reads the count through
        /// controller.data and expects more than 20 in about half a second.
        /// </summary>
        protected override void OnUpdate(TestGuard controller, Data data) { data.updates++; }
        protected override void OnEnd(TestGuard controller, Data data) { }
    }
}

/// <summary>
/// Adds nothing to AIRegulator; it gives the regulator test a type of its own to add with Add.
/// </summary>
public class TestRegulator : AIRegulator { }

/// <summary>A behaviour tree root that records the agent it runs for.</summary>
public class TestRoot : AISelector
{
    public AIAgent agent;
    /// <summary>
    /// Reports itself as not a leaf. Run keeps the agent it was given and always answers Running,
    /// so the tree test can check both the result and which agent reached the root.
    /// </summary>
    public override bool isLeaf { get { return false; } }
    public override AIResult Run(AIAgent agent) { this.agent = agent; return AIResult.Running; }
}

public class AITests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so Host is reset before every test and no scene
    /// carries over from one test to the next.
    /// </summary>
    public AITests() { Host.Reset(); }

    /// <summary>Waypoints under a graph, joined by the scene's connections (pairs of node indices).</summary>
    private static AIGraph MakeGraph(AIPathGenerator.Algorithms algorithm, Vector3[] points, int[] links, out AINode[] nodes)
    {
        GameObject go = new GameObject("Graph");
        AIGraph graph = go.AddComponent<AIGraph>();
        nodes = new AINode[points.Length];
        for (int i = 0; i < points.Length; i++) {
            // Nodes are named N0, N1 and so on in array order, and nodes[i] is the waypoint at
            // points[i]. The tests use these indices to name expected routes. Each node is
            // parented first and then given its world point.
            GameObject n = new GameObject("N" + i);
            n.transform.parent = go.transform;
            n.transform.position = points[i];
            nodes[i] = n.AddComponent<AIWaypoint>();
        }

        // Links are read two at a time, so { 0, 1, 1, 2 } joins N0 with N1 and N1 with N2. An odd
        // last index is dropped by the integer division.
        AIGraph.Connection[] connections = new AIGraph.Connection[links.Length / 2];
        for (int i = 0; i < connections.Length; i++) {
            connections[i] = new AIGraph.Connection { node1 = nodes[links[2 * i]], node2 = nodes[links[2 * i + 1]] };
        }
        Host.SetField(graph, "_connections", connections);
        Host.SetField(graph, "_algorithm", algorithm);
        return graph;
    }

    private static AIController[] Live()
    {
        // Finds every AIController present; the spawner tests count and inspect spawned enemies
        // with it.
        return UnityEngine.Object.FindObjectsOfType(typeof(AIController)).Cast<AIController>().ToArray();
    }

    private static AINode[] Points(AIPath path)
    {
        List<AINode> points = new List<AINode>();
        // Casts each node's Point to AINode, so the result compares as an array with the nodes
        // MakeGraph handed back.
        foreach (AIPath.Node n in path) {
            points.Add((AINode)n.Point);
        }
        return points.ToArray();
    }

    // A(0,0,0) - B(2,0,3) - C(4,0,0) is cheaper than A - D(2,0,-10) - C.
    private static readonly Vector3[] Diamond = { new Vector3(0, 0, 0), new Vector3(2, 0, 3), new Vector3(4, 0, 0), new Vector3(2, 0, -10) };
    /// <summary>
    /// These pairs join A-B, B-C, A-D and D-C. The upper route costs 3.61 + 3.61 = 7.21 and the
    /// lower one 10.20 + 10.20 = 20.40.
    /// </summary>
    private static readonly int[] DiamondLinks = { 0, 1, 1, 2, 0, 3, 3, 2 };

    // A, S, L, T: A,S,T (12.81) is cheaper than A,L,T (14.82), though L is far nearer T than S is.
    private static readonly Vector3[] Kite = { new Vector3(0, 0, 0), new Vector3(5, 0, 4), new Vector3(8, 0, -5), new Vector3(10, 0, 0) };
    // A, P, Q, X, T, W: A,Q,X,T (8.33) is cheaper than A,P,T (9.52); X, queued from P behind T, is lowered
    // from Q while W (far off) is queued last.
    private static readonly Vector3[] Detour = { new Vector3(0, 0, 0), new Vector3(-1, 0, 2), new Vector3(2.5f, 0, -1), new Vector3(6, 0, -2), new Vector3(6, 0, 0), new Vector3(-11, 0, 0) };

    /// <summary>
    /// Runs once for each algorithm. From (-1, 0, 0) to the target at (5, 0, 0.5), the route holds
    /// only graph nodes: A and C are nearest the two ends, with B between them. On Detour, X is
    /// first reached from P at 2.24 + 8.06 = 10.30 and then from Q at 2.69 + 3.64 = 6.33. T is then
    /// reached from X at 8.33, below the 9.52 it had through P.
    /// </summary>
    [Theory]
    [InlineData(AIPathGenerator.Algorithms.AStar)]
    [InlineData(AIPathGenerator.Algorithms.Dijkstra)]
    public void PathGeneratorFindsTheCheapestRouteFromOffGraphStartToOffGraphTarget(AIPathGenerator.Algorithms algorithm)
    {
        AINode[] n = null, k = null, d = null;
        AIGraph kite = null, detour = null;
        AIPathGenerator generator = null;
        Scene(() => {
            AIGraph graph = MakeGraph(algorithm, Diamond, DiamondLinks, out n);
            (kite = MakeGraph(algorithm, Kite, new[] { 0, 1, 1, 3, 0, 2, 2, 3 }, out k)).name = "Kite";
            (detour = MakeGraph(algorithm, Detour, new[] { 0, 1, 1, 4, 0, 2, 2, 3, 3, 4, 1, 3, 0, 5 }, out d)).name = "Detour";
            GameObject target = new GameObject("Target");
            target.transform.position = new Vector3(5, 0, 0.5f);
            GameObject go = new GameObject("Generator");
            generator = go.AddComponent<AIPathGenerator>();
            Host.SetField(generator, "_graph", graph);
            Host.SetField(generator, "_Algorithms", algorithm);
            Host.SetField(generator, "_target", target.AddComponent<AIWaypoint>());
        });

        // This path has no pool and is reused for the Kite and Detour searches. The asserts show
        // that each GetPath replaces the route the path held before.
        AIPath dynamic = new AIPath();
        generator.GetPath(new Vector3(-1, 0, 0), ref dynamic);
        Assert.Equal(new[] { n[0], n[1], n[2] }, Points(dynamic));

        // Both paths share the generator's pool. Disposing other between two requests into pooled
        // must leave pooled's second route intact.
        AIPath pooled = new AIPath(generator.PathPool);
        generator.GetPath(new Vector3(-1, 0, 0), ref pooled);
        AIPath other = new AIPath(generator.PathPool);
        generator.GetPath(new Vector3(-1, 0, 0), ref other);
        other.Dispose();
        generator.GetPath(new Vector3(-1, 0, 0), ref pooled);
        Assert.Equal(new[] { n[0], n[1], n[2] }, Points(pooled));

        kite.GetPath(ref dynamic, k[0].position, k[3].position);
        Assert.Equal(new[] { k[0], k[1], k[3] }, Points(dynamic));
        detour.GetPath(ref dynamic, d[0].position, d[4].position);
        Assert.Equal(new[] { d[0], d[2], d[3], d[4] }, Points(dynamic));

        // The queue holds indices and reads their keys from this shared array. Key 1 is lowered
        // from 2 to 0 in place, ReorderUp runs before Pop, and Pop must then give index 1.
        float[] keys = { 1, 2, 3 };
        DIndexPriorityQueue queue = new DIndexPriorityQueue(keys);
        queue.Insert(0); queue.Insert(1); queue.Insert(2);
        keys[1] = 0;
        queue.ReorderUp();
        Assert.Equal(1, queue.Pop());
    }

    /// <summary>
    /// AIPath(2) holds at most two nodes, so the route A, B, C to C is cut to A, B: it keeps the
    /// start and drops the end. Clear, Add and Insert at the end index then work on the same
    /// object, and a pooled path accepts Insert at 0 while it is empty.
    /// </summary>
    [Fact]
    public void FixedLengthPathKeepsTheStartEnd()
    {
        AINode[] n = null;
        AIPathGenerator generator = null;
        Scene(() => {
            AIGraph graph = MakeGraph(AIPathGenerator.Algorithms.AStar, Diamond, DiamondLinks, out n);
            generator = new GameObject("Generator").AddComponent<AIPathGenerator>();
            Host.SetField(generator, "_graph", graph);
        });

        AIPath path = new AIPath(2);
        generator.GetPath(Vector3.zero, n[2], ref path);

        Assert.Equal(new[] { n[0], n[1] }, Points(path));

        path.Clear();
        Assert.Empty(Points(path));
        path.Add(n[0]);
        path.Insert(1, n[3]);
        Assert.Equal(new[] { n[0], n[3] }, Points(path));

        AIPath pooled = new AIPath(generator.PathPool);
        pooled.Insert(0, n[1]);
        pooled.Add(n[2]);
        Assert.Equal(new[] { n[1], n[2] }, Points(pooled));
    }

    /// <summary>
    /// The nodes lie 2 apart on x from 0 to 10. With a maximum of 3, the route from near N0 toward
    /// near N5 stops at N3. That is four nodes, three steps past the start node, for both
    /// algorithms, and GetPath still reports success.
    /// </summary>
    [Theory]
    [InlineData(AIPathGenerator.Algorithms.AStar)]
    [InlineData(AIPathGenerator.Algorithms.Dijkstra)]
    public void MaxLengthCountsTheStartNodeAlike(AIPathGenerator.Algorithms algorithm)
    {
        AINode[] n = null;
        AIGraph graph = null;
        Vector3[] line = Enumerable.Range(0, 6).Select(i => new Vector3(i * 2, 0, 0)).ToArray();
        Scene(() => graph = MakeGraph(algorithm, line, new[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5 }, out n));

        AIPath path = new AIPath();
        Assert.True(graph.GetPath(ref path, new Vector3(-1, 0, 0), new Vector3(11, 0, 0), 3));

        Assert.Equal(new[] { n[0], n[1], n[2], n[3] }, Points(path));
    }

    /// <summary>
    /// N2 at (9, 0, 9) has no connection. GetPath returns false and leaves the path holding only
    /// N2, the node nearest the target. It returns false with a length limit of 3 as well.
    /// </summary>
    [Theory]
    [InlineData(AIPathGenerator.Algorithms.AStar)]
    [InlineData(AIPathGenerator.Algorithms.Dijkstra)]
    public void UnreachableTargetEndsTheSearchWithOnlyTheTarget(AIPathGenerator.Algorithms algorithm)
    {
        AINode[] n = null;
        AIGraph graph = null;
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(9, 0, 9) };
        Scene(() => graph = MakeGraph(algorithm, points, new[] { 0, 1 }, out n));

        AIPath path = new AIPath();
        Assert.False(graph.GetPath(ref path, Vector3.zero, new Vector3(9, 0, 9)));

        Assert.Equal(new[] { n[2] }, Points(path));
        Assert.False(graph.GetPath(ref path, Vector3.zero, new Vector3(9, 0, 9), 3));
    }

    /// <summary>
    /// The links join A-B twice, once in each order, and then B-C, yet the graph counts two edges
    /// and B holds two, its edge at index 1 leading to C. D has no connection but is still the
    /// nearest node to (2, 5, -8), 5.39 away against 9.64 for A and C and 12.08 for B.
    /// Disconnecting from A's side removes the link as seen from B as well.
    /// </summary>
    [Fact]
    public void GraphJoinsEachConnectionOnceAndFindsGoalsByLabel()
    {
        AINode[] n = null;
        AIGraph graph = null;
        AIGoal stairs = null;
        Scene(() => {
            graph = MakeGraph(AIPathGenerator.Algorithms.AStar, Diamond, new[] { 0, 1, 1, 0, 1, 2 }, out n);
            GameObject go = new GameObject("Stairs");
            go.transform.parent = graph.transform;
            stairs = go.AddComponent<AIGoal>();
            Host.SetField(stairs, "_label", "Stairs");
        });

        Assert.Equal(2, graph.EdgeCount);
        Assert.Equal(2, n[1].EdgeCount);
        Assert.Same(n[2], n[1].GetEdge(1).NextFrom(n[1]));
        Assert.Same(stairs, graph.GetGoal("Stairs"));
        Assert.Null(graph.GetGoal("Attic"));
        Assert.Same(n[3], graph.GetNearest(new Vector3(2, 5, -8)));
        Assert.True(graph.Contains(graph.GetRandomNode()));

        n[0].Disconnect(n[1]);
        Assert.False(n[1].IsConnected(n[0]));
    }

    /// <summary>
    /// Compares positions after AIHelper.FlattenY, because the walkers start at y 1 while the nodes
    /// lie at y 0.
    /// </summary>
    private static float FlatDistance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(AIHelper.FlattenY(a), AIHelper.FlattenY(b));
    }

    /// <summary>
    /// The walker starts at (0, 1, -1) facing -x (yaw -90). Its route N0 (0, 0, 0), N1 (0, 0, 6),
    /// N2 (6, 0, 6) is 13 units long. After 0.25 s it has turned toward N0 on +z but has barely
    /// moved. After 10 more seconds it rests within stopping distance of N2. Floor1 uses Dijkstra
    /// and has no link to the ground graph, so the last leg runs on Floor1 alone; its node nearest
    /// the walker is (6, 0, 10).
    /// </summary>
    [Fact]
    public void WalkerTurnsBeforeItWalksTheGraphAndStopsAtItsDestinationThenTakesAnotherFloor()
    {
        AINode[] ground = null, upper = null;
        AIGraph floor1 = null;
        AIGraphMovement walker = null;
        Scene(() => {
            GameObject floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
            MakeGraph(AIPathGenerator.Algorithms.AStar, new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 6), new Vector3(6, 0, 6) }, new[] { 0, 1, 1, 2 }, out ground).name = "GroundFloor";
            floor1 = MakeGraph(AIPathGenerator.Algorithms.Dijkstra, new[] { new Vector3(6, 0, 10), new Vector3(0, 0, 10) }, new[] { 0, 1 }, out upper);
            floor1.name = "Floor1";

            GameObject go = new GameObject("Walker");
            go.transform.position = new Vector3(0, 1, -1);
            go.transform.rotation = Quaternion.Euler(0, -90, 0);
            walker = go.AddComponent<AIGraphMovement>();
            Host.SetField(walker, "_graph", ground[0].transform.parent.GetComponent<AIGraph>());
            walker.SetDestination(ground[2].position);
        });

        Host.Run(0.25f);
        Assert.True(FlatDistance(walker.transform.position, new Vector3(0, 0, -1)) < 0.05f);
        Assert.True(walker.transform.forward.z > 0.3f);

        Host.Run(10f);
        Assert.True(FlatDistance(walker.transform.position, ground[2].position) <= walker.stoppingDistance);
        Assert.True(walker.transform.position.z > 5f);
        Assert.True(walker.velocity.magnitude < 0.1f);

        walker.SetGraph(floor1);
        walker.SetDestination(upper[1].position);
        walker.Resume();
        Host.Run(10f);
        Assert.Same(floor1, walker.graph);
        Assert.True(FlatDistance(walker.transform.position, upper[1].position) <= walker.stoppingDistance);
    }

    /// <summary>
    /// The nodes lie 3 apart on z from 0 to 18. With _maxPathLength 3 the first path reaches N3 at
    /// most, so the walker can end within stopping distance of N6 in 15 s only by planning again
    /// once that path runs out. Its destination is set through the field, not through
    /// SetDestination.
    /// </summary>
    [Fact]
    public void WalkerReplansWhenItsPathWasCutByItsMaxLength()
    {
        AINode[] n = null;
        AIGraphMovement walker = null;
        Vector3[] line = Enumerable.Range(0, 7).Select(i => new Vector3(0, 0, i * 3)).ToArray();
        Scene(() => {
            GameObject floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 60);
            AIGraph graph = MakeGraph(AIPathGenerator.Algorithms.AStar, line, new[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6 }, out n);
            GameObject go = new GameObject("Walker");
            go.transform.position = new Vector3(0, 1, -1);
            walker = go.AddComponent<AIGraphMovement>();
            Host.SetField(walker, "_graph", graph);
            Host.SetField(walker, "_maxPathLength", 3);
            Host.SetField(walker, "_destination", n[6].position);
        });

        Host.Run(15f);

        Assert.True(FlatDistance(walker.transform.position, n[6].position) <= walker.stoppingDistance);
    }

    /// <summary>
    /// The flyer starts 2 units before N0 with gravity off. Its route toward (9, 5, 9) is N0, N1,
    /// N2, 18 units in all, since N3 hangs off N0 with no link to N2. At 4 units per second it is
    /// at (0, 5, 2) after 1 s, 2 units past N0, with N1 as its current node. The 18 units need 4.5
    /// s, so after 5 s it is on N2.
    /// </summary>
    [Fact]
    public void FlyerFollowsItsPathNodeToNode()
    {
        AINode[] n = null;
        AIFlyingMovement flyer = null;
        Scene(() => {
            AIGraph graph = MakeGraph(AIPathGenerator.Algorithms.AStar, new[] { new Vector3(0, 5, 0), new Vector3(0, 5, 8), new Vector3(8, 5, 8), new Vector3(8, 5, 0) }, new[] { 0, 1, 1, 2, 0, 3 }, out n);
            GameObject go = new GameObject("Flyer");
            go.transform.position = new Vector3(0, 5, -2);
            go.AddComponent<Rigidbody>().useGravity = false;
            flyer = go.AddComponent<AIFlyingMovement>();
            Host.SetField(flyer, "_graph", graph);
            Host.SetField(flyer, "_destination", new Vector3(9, 5, 9));
            Host.SetField(flyer, "_speed", 4f);
            Host.SetField(flyer, "_angularSpeed", 720f);
        });

        Host.Run(1f);
        Assert.Same(n[1], flyer.currentPathNode.Point);
        Near(new Vector3(0, 5, 2), flyer.transform.position, 0.1f);

        Host.Run(4f);
        Assert.Same(n[2], flyer.currentPathNode.Point);
        Assert.True(flyer.remainingDistance <= flyer.stoppingDistance);
    }

    /// <summary>
    /// Quick waits 0.5 s and slow waits 2 s. Within the first second quick switches inside Wait's
    /// update. Its stateTimer restarts with Act, so at about 0.5 s into Act it is under 0.6, and
    /// Act's count lands in quick's own Act data. Slow is still waiting at that point. By 2.1 s
    /// slow has ended its own wait and logged its length of 2.
    /// </summary>
    [Fact]
    public void StateSetInsideAnotherStatesUpdateEndsItFirstAndEachGuardKeepsItsData()
    {
        TestGuard quick = null, slow = null;
        Scene(() => {
            quick = new GameObject("Quick").AddComponent<TestGuard>();
            slow = new GameObject("Slow").AddComponent<TestGuard>();
            Host.SetField(slow, "_waiting", new TestGuard.Wait.Data { length = 2f });
            Host.SetField(quick, "_waiting", new TestGuard.Wait.Data { length = 0.5f });
        });
        quick.SetState<TestGuard.Wait>();
        slow.SetState<TestGuard.Wait>();

        Host.Run(1f);

        Assert.Equal(new[] { "begin wait", "end wait 0.5", "begin act", "wait left" }, quick.log);
        Assert.IsType<TestGuard.Act>(quick.CurrentState);
        Assert.True(quick.stateTimer < 0.6f);
        Assert.True(((TestGuard.Act.Data)quick.data).updates > 20);
        Assert.IsType<TestGuard.Wait>(slow.CurrentState);
        Assert.Equal(new[] { "begin wait" }, slow.log);

        Host.Run(1.1f);
        Assert.Equal("end wait 2", slow.log[1]);

        // In Unity, Awake, where the guard stores its data, does not run while the GameObject is
        // inactive. The test expects GetData to give null for such a guard.
        GameObject off = new GameObject("Off");
        off.SetActive(false);
        Assert.Null(AISystem.Instance.GetData(typeof(TestGuard.Wait), off.AddComponent<TestGuard>()));
    }

    /// <summary>
    /// The owner stands at the origin and is in Search after one step. Once the torch is active,
    /// its beam at (3, 1.6, 5) is on layer 8, which is the detector's test mask. At eye height 1.6
    /// the beam is 5.83 units from the owner's eye, inside the scope distance of 8. Half a second
    /// later the owner is still in Search but now heads for N2 at (6, 0, 4), the node nearest the
    /// torch at 3.16, against 5.83 for N0 and 10.30 for N1.
    /// </summary>
    [Fact]
    public void HomeOwnerSearchingRestartsHisSearchTowardATorchHeSees()
    {
        // Each tag the code or the scene uses is defined first; the beam below takes TorchLight.
        foreach (string tag in new[] { Tags.Door, Tags.OfficeDoor, Tags.CabinetDoor, Tags.TorchLight, Tags.Moveable, Tags.Item }) {
            Host.DefineTag(tag);
        }
        AINode[] n = null;
        HomeOwner owner = null;
        GameObject torch = null;
        Scene(() => {
            GameObject floor = new GameObject("Floor");
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
            AIGraph graph = MakeGraph(AIPathGenerator.Algorithms.AStar, new[] { new Vector3(0, 0, 0), new Vector3(-6, 0, 0), new Vector3(6, 0, 4) }, new[] { 0, 1, 0, 2 }, out n);

            GameObject go = new GameObject("Owner");
            go.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
            go.AddComponent<Animator>();
            Host.SetField(go.AddComponent<AIGraphMovement>(), "_graph", graph);
            AIDetector detector = go.AddComponent<AIDetector>();
            Host.SetField(detector, "_testMask", (LayerMask)(1 << 8));
            AIDetector.ScopeTest scope = (AIDetector.ScopeTest)Host.GetField(detector, "_scopeTest");
            scope.enabled = true;
            scope.eyeLevel = 1.6f;
            scope.distance = 8f;
            owner = go.AddComponent<HomeOwner>();
            Host.SetField(owner, "_detector", detector);

            torch = new GameObject("Torch");
            // The torch starts inactive, so the first step sees nothing; it is switched on only
            // after the owner is already in Search.
            torch.SetActive(false);
            torch.transform.position = new Vector3(3, 1.6f, 5);
            torch.AddComponent<Torch>();
            // The tagged light is the torch's beam, a child of it.
            GameObject beam = Child(torch, "Beam");
            beam.tag = Tags.TorchLight;
            beam.layer = 8;
            beam.transform.position = torch.transform.position;
            beam.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        });

        Host.Step();
        Assert.IsType<HomeOwner.Search>(owner.CurrentState);

        torch.SetActive(true);
        Host.Run(0.5f);

        Assert.IsType<HomeOwner.Search>(owner.CurrentState);
        Assert.Equal(n[2].position, owner.movement.destination);
        Assert.DoesNotContain(Host.Logs, l => l.Contains("Exception"));
    }

    /// <summary>
    /// The start delay is 0.5 s with one spawn per second. So there is nothing at 0.4 s, one enemy
    /// at 1.4 s, and two at 3.0 s, first the Guard and then the Thug, each at (3, 0, 0) plus the
    /// (0, 1, 0) offset. Two released is the limit, so CanSpawn is false. After the Guard is
    /// destroyed, a third spawn refills its slot and uses up the three spawnable, which fires
    /// Depleted once. Destroying the Thug later therefore brings no replacement.
    /// </summary>
    [Fact]
    public void SpawnerFillsItsSlotsInSequenceAndRefillsAReleasedOne()
    {
        AISpawner spawner = null;
        int depleted = 0;
        Scene(() => {
            GameObject guard = Host.CreatePrefab("Guard");
            guard.AddComponent<AIController>();
            GameObject thug = Host.CreatePrefab("Thug");
            // The Thug's controller sits on a child, so the test names spawns by transform.root
            // and destroys the Thug through its root.
            GameObject body = new GameObject("Body");
            body.transform.parent = thug.transform;
            body.AddComponent<AIController>();

            GameObject go = new GameObject("Spawner");
            go.transform.position = new Vector3(3, 0, 0);
            spawner = go.AddComponent<AISpawner>();
            Host.SetField(spawner, "_enemyTypes", new[] { guard, thug });
            Host.SetField(spawner, "_maxReleased", 2);
            Host.SetField(spawner, "_maxSpawnable", 3);
            Host.SetField(spawner, "_frequency", 1f);
            Host.SetField(spawner, "_startDelay", 0.5f);
            Host.SetField(spawner, "_spawnOffset", new Vector3(0, 1, 0));
        });
        spawner.Depleted += s => depleted++;

        Host.Run(0.4f);
        Assert.Empty(Live());
        Host.Run(1f);
        Assert.Single(Live());
        Host.Run(1.6f);
        AIController[] live = Live();
        Assert.Equal(new[] { "Guard(Clone)", "Thug(Clone)" }, live.Select(c => c.transform.root.name).ToArray());
        Assert.Equal(new Vector3(3, 1, 0), live[0].position);
        Assert.False(spawner.CanSpawn);
        spawner.enabled = false;
        Assert.False(spawner.Spawn());
        spawner.enabled = true;
        Assert.False(new GameObject("Empty").AddComponent<AISpawner>().Spawn());

        UnityEngine.Object.Destroy(live[0].gameObject);
        Host.Run(1.5f);
        Assert.Equal(2, Live().Length);
        Assert.Equal(1, depleted);

        UnityEngine.Object.Destroy(live[1].transform.root.gameObject);
        Host.Run(1.5f);
        Assert.Single(Live());
    }

    /// <summary>
    /// The controllers stand at x 5, 3 and 1, and there is one active slot. C2 is destroyed while
    /// still queued. The test expects C1 rather than C0 to be active after a second, so the sort
    /// passes over the destroyed entry.
    /// </summary>
    [Fact]
    public void RegulatorSortingSkipsADestroyedQueuedController()
    {
        AIController[] c = new AIController[3];
        TestRegulator regulator = null;
        Scene(() => {
            regulator = Add<TestRegulator>(new GameObject("Regulator"), "_maxActive", 1);
            for (int i = 0; i < 3; i++) {
                c[i] = new GameObject("C" + i).AddComponent<AIController>();
                c[i].transform.position = new Vector3(5 - 2 * i, 0, 0);
            }
        });
        foreach (AIController a in c) {
            regulator.Register(a);
        }
        UnityEngine.Object.Destroy(c[2].gameObject);

        Host.Run(1f);
        Assert.True(regulator.IsActive(c[1]));
    }

    /// <summary>
    /// The crate sits 0.2 units from the spawner on layer 8, which is the blocked mask, and for two
    /// seconds nothing spawns. Once the crate moves to layer 0 a spawn follows within 0.1 s, so
    /// blocking is checked again while the spawner waits.
    /// </summary>
    [Fact]
    public void SpawnerWaitsWhileSomethingOnItsMaskBlocksIt()
    {
        GameObject blocker = null;
        Scene(() => {
            GameObject guard = Host.CreatePrefab("Guard");
            guard.AddComponent<AIController>();
            GameObject go = new GameObject("Spawner");
            go.transform.position = new Vector3(0, 0, 5);
            AISpawner spawner = go.AddComponent<AISpawner>();
            Host.SetField(spawner, "_enemyTypes", new[] { guard });
            Host.SetField(spawner, "_blockedMask", (LayerMask)(1 << 8));
            blocker = new GameObject("Crate");
            blocker.layer = 8;
            blocker.transform.position = new Vector3(0, 0, 5.2f);
            blocker.AddComponent<BoxCollider>();
        });

        Host.Run(2f);
        Assert.Empty(Live());

        blocker.layer = 0;
        Host.Run(0.1f);
        Assert.Single(Live());
    }

    /// <summary>
    /// Both enemy types carry their controller on the root, so c.name tells them apart. At one
    /// spawn every 0.1 s from the start, 2 s is more than enough to reach the cap of 12 that both
    /// limits set.
    /// </summary>
    [Fact]
    public void SpawnerPicksItsPointsAndTypesAtRandom()
    {
        Vector3[] points = { new Vector3(10, 0, 0), new Vector3(0, 0, 10) };
        Scene(() => {
            GameObject guard = Host.CreatePrefab("Guard");
            guard.AddComponent<AIController>();
            GameObject thug = Host.CreatePrefab("Thug");
            thug.AddComponent<AIController>();

            GameObject go = new GameObject("Spawner");
            AISpawner spawner = go.AddComponent<AISpawner>();
            foreach (Vector3 p in points) {
                GameObject sp = new GameObject("Point");
                sp.transform.parent = go.transform;
                sp.transform.position = p;
                sp.AddComponent<AISpawnPoint>();
            }
            Host.SetField(spawner, "_enemyTypes", new[] { guard, thug });
            Host.SetField(spawner, "_maxReleased", 12);
            Host.SetField(spawner, "_maxSpawnable", 12);
            Host.SetField(spawner, "_frequency", 0.1f);
            Host.SetField(spawner, "_startDelay", 0f);
            Host.SetField(spawner, "_spawnMethod", AISpawner.SpawnMethod.Points);
            Host.SetField(spawner, "_selectionMethod", AISpawner.SelectionMethod.Randomized);
        });

        Host.Run(2f);

        AIController[] live = Live();
        Assert.Equal(12, live.Length);
        // Contains and Distinct compare with the struct's Equals field by field, not with the
        // approximate ==, so every spawn must stand exactly on one of the two points.
        Assert.All(live, c => Assert.Contains(c.position, points));
        Assert.Equal(2, live.Select(c => c.position).Distinct().Count());
        Assert.Equal(2, live.Select(c => c.name).Distinct().Count());
    }

    /// <summary>
    /// The tree and its root share one GameObject. Run must return Running, hand back the root as
    /// the node it ran, and pass the agent through to it.
    /// </summary>
    [Fact]
    public void BehaviourTreeRunsItsRootForTheAgent()
    {
        AIBehaviourTree tree = null;
        TestRoot root = null;
        Scene(() => {
            root = new GameObject("Tree").AddComponent<TestRoot>();
            tree = Add<AIBehaviourTree>(root.gameObject, "_root", root);
        });
        AIAgent agent = new AIAgent();
        AIBehaviourNode node;

        Assert.Equal(AIResult.Running, tree.Run(agent, out node));
        Assert.Same(root, node);
        Assert.Same(agent, root.agent);
    }

    [Fact]
    public void BasicMovementTurnsThenMovesToItsDestinationAndStops()
    {
        BasicMovement mover = null;
        Scene(() => mover = Add<BasicMovement>(new GameObject("Mover"), "_speed", 2f, "_turnSpeed", 90f));
        // Drives the mover by hand: 60 Host steps per simulated second, each followed by DoUpdate.
        Action<float> run = seconds => { for (int i = 0; i < seconds * 60; i++) { Host.Step(); mover.DoUpdate(); } };

        // At 90° per second, half a second turns forward 45° from +z toward the target on +x, to
        // (0.7071, 0, 0.7071), and the mover has not moved yet.
        mover.MoveTowards(new Vector3(3, 0, 0));
        run(0.5f);
        Near(Vector3.zero, mover.transform.position);
        Near(new Vector3(0.7071f, 0, 0.7071f), mover.transform.forward);
        run(1f);
        // Half a second finishes the turn to +x, and the other half moves the mover about 1 unit
        // at speed 2, which gives (1.03, 0, 0) within 0.05.
        Near(new Vector3(1.03f, 0, 0), mover.transform.position, 0.05f);
        run(1f);
        Assert.True(Vector3.Distance(mover.transform.position, new Vector3(3, 0, 0)) <= mover.stoppingDistance);

        // The new target lies straight toward -z, a 90° turn from +x. Half a second gives 45°,
        // forward (0.7071, 0, -0.7071). Stop then holds both position and heading for the
        // following second.
        mover.MoveTowards(new Vector3(3, 0, -5));
        run(0.5f);
        mover.Stop();
        Vector3 at = mover.transform.position;
        run(1f);
        Near(at, mover.transform.position);
        Near(new Vector3(0.7071f, 0, -0.7071f), mover.transform.forward);
    }
}
