/*
 * Builds the house level in code: it creates the objects, colliders and components, gives each
 * component its field values as name and value pairs, and links the components to one another.
 * Build runs the parts in dependency order: first the shell and both AI graphs, then rooms, doors,
 * items, the breaker box and alarm, the safe that reports to that alarm, and the owner spawner.
 * The graphs, breaker box, alarm and spawner are then handed to one House component, and the thief
 * and GUI come last. Layer numbers are shared constants, so the owner's detector, his punch, the
 * thief's hands and the torch all take their masks from the same values. Program calls
 * DefineLayersAndTags once, before either scene is registered.
 */
using UnityEngine;

/// <summary>
/// Scene 1, the house level, built from src's own classes with the values a scene would give them.
/// Art is blank: transforms and colliders only. Ground floor (y = 0), seen from above, north is +z:
/// <code>
///  z=12 +---------------+---------+---------------+   stairs go north from the hall up to floor 1
///       |   kitchen     |         |    office     |   (locked office door at x=2, z=8; safe and
///       |  key, drawer  =  hall   D  safe, keypad |    keypad on its east wall, painting north)
///  z=4  +----- -- ------+         +---------------+
///       |   living      D         =   utility     |   (breaker box on its east wall)
///       | vase, cabinet |  start  |               |   D: a door, =: an open doorway
///  z=-4 +---------------+-front---+---------------+
///      x=-8           x=-2       x=2             x=8
/// </code>
/// The thief starts in the hall at (0, 0, -2) facing north; the owner comes in at the front door.
/// </summary>
internal static class HouseScene
{
    /// <summary>
    /// Layer of everything the thief can use or take; it is in both the thief's pick mask and the
    /// owner's test mask.
    /// </summary>
    public const int Interactive = 8;
    /// <summary>
    /// Layer of the structure (floors, walls, stairs); it is also in both masks, so walls count in
    /// the owner's sight tests and the thief's picks.
    /// </summary>
    public const int HouseLayer = 9;
    /// <summary>The torch's beam: the owner's eyes find it, his punch and the thief's hands do not.</summary>
    public const int BeamLayer = 10;
    /// <summary>
    /// Unity's built-in Ignore Raycast layer. Room and stairs trigger volumes go here, and neither
    /// the owner's test mask (layers 0, 8, 9, 10) nor the thief's pick mask (8, 9) contains layer
    /// 2, so those large boxes are left out of both.
    /// </summary>
    private const int IgnoreRaycast = 2;
    /// <summary>
    /// Eye height above a floor, used by switches, items, the safe, the thief's head and the
    /// owner's scope; floor 1 adds it to 3.
    /// </summary>
    private const float Eye = 1.6f;

    /// <summary>Seconds before the owner comes home (a scene sets it; the game's default is 180).</summary>
    public const float ArrivalTimer = 90f;

    /// <summary>
    /// The project's layers and tags, as the project settings give them.
    /// </summary>
    public static void DefineLayersAndTags()
    {
        // These give the layer numbers above their names; the scene code itself uses only the
        // numbers.
        Host.DefineLayer(Interactive, "Interactive");
        Host.DefineLayer(HouseLayer, "House");
        Host.DefineLayer(BeamLayer, "Beam");
        // Each public field of Tags is read with GetValue(null) and cast to string, so those
        // fields must be static strings; a tag added there is defined here without a second list.
        foreach (System.Reflection.FieldInfo tag in typeof(Tags).GetFields()) {
            Host.DefineTag((string)tag.GetValue(null));
        }
    }

    public static void Build()
    {
        // Root of the level: every structural piece, room and item below hangs under its transform
        // h, and the House component goes on this same object at the end.
        GameObject house = Scene.Make("House", Vector3.zero);
        Transform h = house.transform;

        BuildShell(h);
        AIGraph ground, floor1;
        // The graphs come early because the spawner needs the ground graph and the House component
        // needs both.
        BuildGraphs(out ground, out floor1);

        // Rooms with their switches and lights (the switches under the House lose power with the green wire).
        Room(h, "Hall", 0, new Vector3(0f, 0f, 4f), new Vector3(4f, 3f, 16f), new Vector3(1.85f, Eye, -3.2f), LightSwitch.InternalState.On);
        Room(h, "Living", 1, new Vector3(-5f, 0f, 0f), new Vector3(6f, 3f, 8f), new Vector3(-2.15f, Eye, 0.75f), LightSwitch.InternalState.Off);
        Room(h, "Kitchen", 2, new Vector3(-5f, 0f, 8f), new Vector3(6f, 3f, 8f), new Vector3(-2.15f, Eye, 9.3f), LightSwitch.InternalState.Off);
        Room(h, "Utility", 3, new Vector3(5f, 0f, 0f), new Vector3(6f, 3f, 8f), new Vector3(2.15f, Eye, 1.3f), LightSwitch.InternalState.Off);
        Room(h, "Office", 4, new Vector3(5f, 0f, 8f), new Vector3(6f, 3f, 8f), new Vector3(2.15f, Eye, 9.0f), LightSwitch.InternalState.Off);
        // Floor 1's room: its floor centre is at y 3, so its trigger box is centred at y 4.5 and
        // its switch sits at 3 + Eye = 4.6.
        Room(h, "Bedroom", 5, new Vector3(0f, 3f, 22f), new Vector3(16f, 3f, 8f), new Vector3(1.2f, 3f + Eye, 18.15f), LightSwitch.InternalState.On);
        // Trigger volume over the stairwell: centred at z 15 and 6 deep, it spans z 12 to 18 and y
        // -0.5 to 3.5, the whole ramp up to floor 1.
        GameObject stairs = Scene.Make("StairsTrigger", new Vector3(0f, 1.5f, 15f), h, null, IgnoreRaycast);
        Scene.Box(stairs, new Vector3(2f, 4f, 6f), Vector3.zero, true);
        stairs.AddComponent<StairsTracker>();

        // Doors: the Door sits on the hinge, the tagged collider on its child panel.
        Scene.Solid("FrontDoor", new Vector3(0f, 1f, -4f), new Vector3(1.2f, 2f, 0.2f), h, Interactive, Tags.FrontDoor);
        // The hinge is at z -0.6 and the panel is offset 0.6 north and 1.2 long, so the panel
        // fills z -0.6 to 0.6 and y 0 to 2, the gap between HallWest1 and HallWest2.
        Door(h, "LivingDoor", new Vector3(-2f, 0f, -0.6f), new Vector3(0f, 1f, 0.6f), new Vector3(0.1f, 2f, 1.2f), Tags.Door, -90f, false);
        // Same shape in the gap from z 7.4 to 8.6 of the hall's east wall, and the only door built
        // locked.
        Door(h, "OfficeDoor", new Vector3(2f, 0f, 7.4f), new Vector3(0f, 1f, 0.6f), new Vector3(0.1f, 2f, 1.2f), Tags.OfficeDoor, 90f, true);
        // The panel spans x -6.1 to -5.1 and y 1.1 to 2.1 at z -3.6; the money stack at (-5.6,
        // Eye, -3.8) lies between it and the south wall.
        Door(h, "Cabinet", new Vector3(-6.1f, 1.1f, -3.6f), new Vector3(0.5f, 0.5f, 0f), new Vector3(1f, 1f, 0.05f), Tags.CabinetDoor, -90f, false);

        // The drawer slides out along its forward axis (east, into the kitchen).
        GameObject drawer = Scene.Make("Drawer", new Vector3(-7.6f, 0f, 8f), h);
        // A 90 degree turn about up takes forward (+z) to +x, the axis the drawer slides along.
        drawer.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
        Scene.Add<SlideDrawer>(drawer, "_slideDistance", 0.5f, "_speed", 2f);
        // The front is a child of the drawer object, so the tagged collider moves with it.
        Scene.Solid("DrawerFront", new Vector3(-7.6f, Eye, 8f), new Vector3(0.6f, 0.3f, 0.6f), drawer.transform, Interactive, Tags.Drawer);

        // What can be taken or carried.
        Item(h, "Vase", new Vector3(-7.7f, Eye, 0f), Stealable.Identity.Vase, 250f, Tags.Item);
        Item(h, "Painting", new Vector3(4.5f, Eye, 11.8f), Stealable.Identity.Painting, 1200f, Tags.Item);
        Item(h, "Goldbar", new Vector3(7.95f, Eye, 9f), Stealable.Identity.Goldbar, 5000f, Tags.Item);
        Item(h, "MoneyStack", new Vector3(-5.6f, Eye, -3.8f), Stealable.Identity.MoneyStack, 300f, Tags.Item);
        // The key is worth 0 and carries the OfficeKey tag instead of Item; it lies by the
        // kitchen's north wall.
        Item(h, "OfficeKey", new Vector3(-5.6f, Eye, 11.8f), Stealable.Identity.OfficeKey, 0f, Tags.OfficeKey);
        // A loose rigidbody tagged Moveable with its own Interactive component, on the same layer
        // as the items.
        GameObject chair = Scene.Solid("Chair", new Vector3(-4f, 0.45f, -2.5f), new Vector3(0.5f, 0.9f, 0.5f), h, Interactive, Tags.Moveable);
        chair.AddComponent<Rigidbody>();
        chair.AddComponent<Interactive>();

        BreakerBox breakerBox;
        // Built before the safe, which needs the alarm, and before the House, which needs both the
        // alarm and the breaker box.
        SilentAlarm alarm = BuildAlarm(h, out breakerBox);
        BuildSafe(h, alarm);
        HomeOwnerSpawner spawner = BuildSpawner(h, ground);

        // Added after every object it references exists.
        Scene.Add<House>(house,
            "_groundFloorGraph", ground,
            "_floor1Graph", floor1,
            "_ownerArrivalTimer", ArrivalTimer,
            "_breakerBox", breakerBox,
            "_silentAlarm", alarm,
            "_ownerSpawner", spawner,
            "_playOnStart", true);

        // The thief and the GUI are roots of their own, outside the House object.
        BuildThief();
        BuildGUI();
    }

    #region Shell
    /// <summary>
    /// Floors, outer walls, the room walls with their openings, and the stairs to floor 1.
    /// </summary>
    private static void BuildShell(Transform h)
    {
        // Centred at y -0.5 and 1 thick, so its top is the ground floor at y 0; it spans x -8 to 8
        // and z -6 to 18, reaching under the stairs.
        Scene.Solid("Floor", new Vector3(0f, -0.5f, 6f), new Vector3(16f, 1f, 24f), h, HouseLayer);
        // Top at y 3.0 (centre 2.9, 0.2 thick), which is floor 1's level, over z 18 to 26.
        Scene.Solid("Floor1Slab", new Vector3(0f, 2.9f, 22f), new Vector3(16f, 0.2f, 8f), h, HouseLayer);
        GameObject ramp = Scene.Solid("Stairs", new Vector3(0f, 1.4f, 15f), new Vector3(2f, 0.2f, 6.75f), h, HouseLayer);
        // Tilted -26.57 degrees about x, the ramp lifts its north end. Its 6.75 length covers
        // about 6.04 in z and 3.02 in y, so from its centre (y 1.4, z 15) it runs from about y
        // -0.1 at z 12 to y 2.9 at z 18, from the hall floor to the slab.
        ramp.transform.rotation = Quaternion.AngleAxis(-26.57f, Vector3.right);
        // The stairwell's walls, both sides of the ramp up to floor 1's ceiling.
        Scene.Solid("StairsWest", new Vector3(-1.1f, 3f, 15f), new Vector3(0.2f, 6f, 6f), h, HouseLayer);
        Scene.Solid("StairsEast", new Vector3(1.1f, 3f, 15f), new Vector3(0.2f, 6f, 6f), h, HouseLayer);

        // The south wall is split at x -0.6 and 0.6 for the 1.2 wide front door at x 0.
        Wall(h, "SouthWest", -8f, -0.6f, -4f, -4f);
        Wall(h, "SouthEast", 0.6f, 8f, -4f, -4f);
        // The north walls leave x -1 to 1 open for the stairwell, between StairsWest and
        // StairsEast at x ±1.1.
        Wall(h, "NorthWest", -8f, -1f, 12f, 12f);
        Wall(h, "NorthEast", 1f, 8f, 12f, 12f);
        Wall(h, "West", -8f, -8f, -4f, 12f);
        Wall(h, "East", 8f, 8f, -4f, 12f);
        // The hall's walls: the living room door, the kitchen doorway, the utility doorway and the office door.
        Wall(h, "HallWest1", -2f, -2f, -4f, -0.6f);
        Wall(h, "HallWest2", -2f, -2f, 0.6f, 7f);
        Wall(h, "HallWest3", -2f, -2f, 9f, 12f);
        Wall(h, "HallEast1", 2f, 2f, -4f, -1f);
        Wall(h, "HallEast2", 2f, 2f, 1f, 7.4f);
        Wall(h, "HallEast3", 2f, 2f, 8.6f, 12f);
        // Living room to kitchen has an opening at x = -5.6; utility and office are closed off.
        Wall(h, "LivingKitchen1", -8f, -6.2f, 4f, 4f);
        Wall(h, "LivingKitchen2", -5f, -2f, 4f, 4f);
        Wall(h, "UtilityOffice", 2f, 8f, 4f, 4f);
    }

    /// <summary>
    /// Builds an axis-aligned wall from (x1, z1) to (x2, z2), 3 high from the floor. It assumes x1
    /// ≤ x2 and z1 ≤ z2, because a reversed pair gives a negative span that Max turns into the 0.2
    /// thickness.
    /// </summary>
    private static void Wall(Transform h, string name, float x1, float x2, float z1, float z2)
    {
        // For SouthWest (x -8 to -0.6 at z -4) the size is (7.4, 3, 0.2) and the centre (-4.3,
        // 1.5, -4).
        Vector3 size = new Vector3(Mathf.Max(x2 - x1, 0.2f), 3f, Mathf.Max(z2 - z1, 0.2f));
        Scene.Solid(name, new Vector3((x1 + x2) * 0.5f, 1.5f, (z1 + z2) * 0.5f), size, h, HouseLayer);
    }

    /// <summary>
    /// Builds a room trigger volume with one light, a light switch on the Interactive layer, and a
    /// HouseRoom holding the id and that switch; start is the switch's initial state.
    /// </summary>
    private static void Room(Transform h, string name, int id, Vector3 floorCenter, Vector3 size, Vector3 switchPosition, LightSwitch.InternalState start)
    {
        // The box is raised half its height from the floor centre: the Hall's (0, 0, 4) with
        // height 3 gives a box centred at (0, 1.5, 4) that spans z -4 to 12.
        GameObject room = Scene.Make(name, floorCenter + Vector3.up * (size.y * 0.5f), h, null, IgnoreRaycast);
        Scene.Box(room, size, Vector3.zero, true);

        // The light sits 2.8 above the room's floor as a child of the room, and it is the switch's
        // only light.
        Light light = Scene.Make(name + "Light", floorCenter + Vector3.up * 2.8f, room.transform).AddComponent<Light>();
        GameObject sw = Scene.Solid(name + "Switch", switchPosition, new Vector3(0.1f, 0.3f, 0.3f), room.transform, Interactive, Tags.LightSwitch);
        LightSwitch lightSwitch = Scene.Add<LightSwitch>(sw,
            "_lights", new[] { light },
            "_startState", start);
        Scene.Add<HouseRoom>(room, "_id", id, "_lightSwitch", lightSwitch);
    }

    private static void Door(Transform h, string name, Vector3 hinge, Vector3 panelOffset, Vector3 panelSize, string tag, float openAngle, bool locked)
    {
        GameObject door = Scene.Make(name, hinge, h);
        Scene.Add<Door>(door, "_openAngle", openAngle, "_isLocked", locked);
        // hinge + panelOffset is the panel's centre, so each offset is half the panel's size along
        // its long side (0.6 of 1.2, 0.5 of 1).
        Scene.Solid(name + "Panel", hinge + panelOffset, panelSize, door.transform, Interactive, tag);
    }

    /// <summary>
    /// Builds a stealable pickup: a small box on the Interactive layer with a rigidbody and the
    /// caller's tag. It returns the box's Stealable.
    /// </summary>
    private static Stealable Item(Transform parent, string name, Vector3 position, Stealable.Identity identity, float value, string tag)
    {
        GameObject go = Scene.Solid(name, position, new Vector3(0.3f, 0.3f, 0.2f), parent, Interactive, tag);
        go.AddComponent<Rigidbody>();
        return Scene.Add<Stealable>(go, "_identity", identity, "_monataryValue", value);
    }
    #endregion

    #region AI Graphs
    /// <summary>
    /// The ground floor and floor 1 graphs, each with a "Stairs" transition to the other.
    /// </summary>
    private static void BuildGraphs(out AIGraph ground, out AIGraph floor1)
    {
        // These are the graph roots; Floor1 sits 3 up, and its nodes are given at y 3 to match the
        // slab's top.
        GameObject g = Scene.Make("GroundFloor", Vector3.zero);
        GameObject f = Scene.Make("Floor1", new Vector3(0f, 3f, 0f));

        AINode front = Node(g, "Front", new Vector3(0f, 0f, -2.5f));
        AINode mid = Node(g, "HallMid", new Vector3(0f, 0f, 0f));
        AINode hall8 = Node(g, "HallNorth", new Vector3(0f, 0f, 8f));
        AINode foot = Node(g, "StairsFoot", new Vector3(0f, 0f, 10.5f));
        AINode livingIn = Node(g, "LivingIn", new Vector3(-2.7f, 0f, 0f));
        AINode living = Node(g, "Living", new Vector3(-5.6f, 0f, 0f));
        AINode kitchen = Node(g, "Kitchen", new Vector3(-5.6f, 0f, 8f));
        AINode utility = Node(g, "Utility", new Vector3(5f, 0f, 0f));
        AINode office = Node(g, "Office", new Vector3(5f, 0f, 8f));
        AINode hall4 = Node(g, "HallCentre", new Vector3(0f, 0f, 4f));
        // The kitchen, utility and office doorways, each with a node beside the room's light
        // switch, within the owner's reach of it.
        AINode kitchenDoor = Node(g, "KitchenDoor", new Vector3(-2f, 0f, 8f));
        // It is about 0.47 from the kitchen switch at (-2.15, 9.3) across the floor: √(0.4² +
        // 0.25²).
        AINode kitchenSwitch = Node(g, "KitchenSwitch", new Vector3(-2.55f, 0f, 9.05f));
        AINode utilityDoor = Node(g, "UtilityDoor", new Vector3(2f, 0f, 0f));
        AINode utilitySwitch = Node(g, "UtilitySwitch", new Vector3(2.55f, 0f, 1.05f));
        AINode officeDoor = Node(g, "OfficeDoor", new Vector3(2f, 0f, 8f));
        AINode officeSwitch = Node(g, "OfficeSwitch", new Vector3(2.55f, 0f, 8.9f));

        AINode landing = Node(f, "Landing", new Vector3(0f, 3f, 19f));
        AINode bed = Node(f, "Bed", new Vector3(-4f, 3f, 22f));
        AINode study = Node(f, "Study", new Vector3(4f, 3f, 22f));

        // The AIGraph components are added before the transitions, because each transition takes
        // the other floor's graph and an entry node already made.
        ground = Scene.Add<AIGraph>(g);
        floor1 = Scene.Add<AIGraph>(f);
        // Going up starts at z 11.5 near the stairs' foot and enters floor 1 at the landing; going
        // down starts at z 18.5 and returns to StairsFoot.
        AINode up = Transition(g, "StairsUp", new Vector3(0f, 0f, 11.5f), floor1, landing);
        AINode down = Transition(f, "StairsDown", new Vector3(0f, 3f, 18.5f), ground, foot);

        // The 34 nodes make 17 links. The hall spine runs front, mid, centre, north, stairs foot,
        // up. The kitchen is reached both through the living room and through its doorway, and
        // each doorway node also links to its switch node.
        Scene.Set(ground, "_connections", Connections(front, mid, mid, hall4, hall4, hall8, hall8, foot, foot, up,
            mid, livingIn, livingIn, living, living, kitchen, hall8, kitchenDoor, kitchenDoor, kitchen, kitchenDoor, kitchenSwitch,
            mid, utilityDoor, utilityDoor, utility, utilityDoor, utilitySwitch, hall8, officeDoor, officeDoor, office, officeDoor, officeSwitch));
        // Floor 1 has 4 links: down to landing, landing to bed and study, and bed to study.
        Scene.Set(floor1, "_connections", Connections(down, landing, landing, bed, landing, study, bed, study));
    }

    private static AINode Node(GameObject graph, string name, Vector3 position)
    {
        // The AIWaypoint is returned as an AINode, so it must derive from AINode; transitions are
        // AINodes too and join the same connection lists.
        return Scene.Make(name, position, graph.transform).AddComponent<AIWaypoint>();
    }

    private static AINode Transition(GameObject graph, string name, Vector3 position, AIGraph target, AINode entry)
    {
        return Scene.Add<AIGraphTransition>(Scene.Make(name, position, graph.transform),
            "_label", "Stairs",
            "_targetGraph", target,
            "_entryPoint", entry);
    }

    private static AIGraph.Connection[] Connections(params AINode[] pairs)
    {
        // Nodes are read in pairs, each Connection joining pairs[2i] and pairs[2i+1]; with an odd
        // count the integer division drops the last node (5 nodes give 2 links).
        AIGraph.Connection[] connections = new AIGraph.Connection[pairs.Length / 2];
        for (int i = 0; i < connections.Length; i++) {
            connections[i] = new AIGraph.Connection();
            connections[i].node1 = pairs[2 * i];
            connections[i].node2 = pairs[2 * i + 1];
        }
        return connections;
    }
    #endregion

    #region Breaker Box, Alarm, Safe
    private static SilentAlarm BuildAlarm(Transform h, out BreakerBox breakerBox)
    {
        // Placed on the utility room's east wall, at x 7.9, eye height, z 0.
        GameObject box = Scene.Make("BreakerBox", new Vector3(7.9f, Eye, 0f), h);
        breakerBox = box.AddComponent<BreakerBox>();
        // Seen from the utility room (facing east): blue on the left, red in the middle, green on the right.
        Wire(box, breakerBox, "BlueWire", 0.4f, BreakerBox.Wire.Blue);
        Wire(box, breakerBox, "RedWire", 0f, BreakerBox.Wire.Red);
        Wire(box, breakerBox, "GreenWire", -0.4f, BreakerBox.Wire.Green);

        GameObject alarm = Scene.Make("SilentAlarm", new Vector3(0f, 2.8f, -3.8f), h);
        Light blink = Scene.Make("AlarmLight", new Vector3(0f, 2.8f, -3.8f), alarm.transform).AddComponent<Light>();
        // The alarm light starts off, and the blinker is the only thing given it.
        blink.enabled = false;
        LightBlinker blinker = Scene.Add<LightBlinker>(alarm, "_lights", new[] { blink });
        return Scene.Add<SilentAlarm>(alarm,
            "_blinker", blinker,
            "_activatedSound", Scene.Sound(alarm, "alarm", 2f));
    }

    private static void Wire(GameObject box, BreakerBox breakerBox, string name, float z, BreakerBox.Wire wire)
    {
        // Each wire sits 0.05 west of the box, towards the room, and is moved along z by its
        // offset.
        GameObject go = Scene.Solid(name, box.transform.position + new Vector3(-0.05f, 0f, z), new Vector3(0.1f, 0.3f, 0.3f), box.transform, Interactive, Tags.BreakerWire);
        Scene.Add<BreakerWire>(go, "_breakerBox", breakerBox, "_wire", wire);
    }

    /// <summary>
    /// A wall safe on the office's east wall with a keypad south of it; the code is on a note.
    /// Keypad rows (y 2.05 to 1.15): 1 2 3 / 4 5 6 / 7 8 9 / Reset 0 OK, columns at z 8.3, 8.0, 7.7.
    /// </summary>
    private static void BuildSafe(Transform h, SilentAlarm alarm)
    {
        // The safe stands at x 7.85 on the office's east wall, and its display is 2.35 high, above
        // the keypad.
        GameObject safe = Scene.Make("Safe", new Vector3(7.85f, Eye, 8f), h);

        TextMesh note = Scene.Make("CombinationNote", new Vector3(3f, Eye, 11.85f), h).AddComponent<TextMesh>();
        // The note's component is handed to the SafePuzzle below, so the puzzle and the note share
        // one SafeCombination.
        SafeCombination combination = Scene.Add<SafeCombination>(note.gameObject,
            "_combination", 2569,
            "_textMesh", note);
        TextMesh display = Scene.Make("SafeDisplay", new Vector3(7.85f, 2.35f, 8f), safe.transform).AddComponent<TextMesh>();

        SafeButton.Button[] keys = {
            SafeButton.Button.Button_1, SafeButton.Button.Button_2, SafeButton.Button.Button_3,
            SafeButton.Button.Button_4, SafeButton.Button.Button_5, SafeButton.Button.Button_6,
            SafeButton.Button.Button_7, SafeButton.Button.Button_8, SafeButton.Button.Button_9,
            SafeButton.Button.Reset, SafeButton.Button.Button_0, SafeButton.Button.OK };
        for (int i = 0; i < keys.Length; i++) {
            // The row is i / 3 and the column i % 3. For i = 10 (Button_0) that is row 3, column
            // 1, at y 2.05 - 0.9 = 1.15 and z 8.3 - 0.3 = 8.0; each 0.28 key leaves a 0.02 gap.
            Vector3 position = new Vector3(7.85f, 2.05f - 0.3f * (i / 3), 8.3f - 0.3f * (i % 3));
            GameObject button = Scene.Solid("Button" + keys[i], position, new Vector3(0.05f, 0.28f, 0.28f), safe.transform, Interactive, Tags.Button);
            Scene.Add<SafeButton>(button, "_button", keys[i]);
        }

        // The safe door swings out into the office; the gold bar lies behind it.
        GameObject door = Scene.Make("SafeDoor", new Vector3(7.75f, 1.3f, 9.3f), safe.transform);
        Scene.Add<Door>(door, "_openAngle", 90f);
        // It is tagged CabinetDoor like the cabinet, and the gold bar at (7.95, Eye, 9) lies
        // behind it; _isLocked is not set, so Door keeps its default.
        Scene.Solid("SafeDoorPanel", new Vector3(7.75f, Eye, 9f), new Vector3(0.05f, 0.6f, 0.6f), door.transform, Interactive, Tags.CabinetDoor);

        Scene.Add<SafePuzzle>(safe,
            "_combination", combination,
            "_silentAlarm", alarm,
            "_combinationDisplay", display,
            "_successSound", Scene.Sound(safe, "safe-open", 0.5f));
    }
    #endregion

    #region Owner
    /// <summary>
    /// The spawner by the front door with its arrival sounds, and the owner prefab it copies.
    /// </summary>
    private static HomeOwnerSpawner BuildSpawner(Transform h, AIGraph ground)
    {
        // Placed just inside the front door, 0.05 above the floor.
        GameObject spawner = Scene.Make("OwnerSpawner", new Vector3(0f, 0.05f, -3f), h);
        AudioSequencer.Player car = new AudioSequencer.Player();
        car.audioSource = Scene.Sound(spawner, "car-door", 1f);
        // Only the car door's delay is set; the keys' delay keeps its default, and the sequence
        // holds the players in array order.
        car.delay = 0.5f;
        AudioSequencer.Player keys = new AudioSequencer.Player();
        keys.audioSource = Scene.Sound(spawner, "keys-in-lock", 1.5f);
        AudioSequencer arrival = Scene.Add<AudioSequencer>(spawner, "_audioSequence", new[] { car, keys });

        return Scene.Add<HomeOwnerSpawner>(spawner,
            "_roomGraph", ground,
            "_ownerPrefab", BuildOwner(),
            "_arrivalSequence", arrival);
    }

    private static GameObject BuildOwner()
    {
        // Created as a prefab, not a scene object; the spawner gets it as _ownerPrefab.
        GameObject owner = Host.CreatePrefab("HomeOwner");
        owner.tag = Tags.HomeOwner;
        // The capsule is 1.8 high and centred 0.9 up, so it spans y 0 to 1.8 from the owner's
        // feet; the thief gets the same.
        CharacterController body = owner.AddComponent<CharacterController>();
        body.center = new Vector3(0f, 0.9f, 0f);
        body.radius = 0.3f;
        body.height = 1.8f;

        Animator animator = owner.AddComponent<Animator>();
        Host.AddAnimatorState(animator, "Interact", "IsInteracting", 1f);
        Host.AddAnimatorState(animator, "Attack", "IsAttacking", 0.8f);

        Scene.Add<AIGraphMovement>(owner, "_stoppingDistance", 0.5f, "_transitionDistance", 0.6f);
        // The mask is 1 | 256 | 512 | 1024 (Default, Interactive, House, Beam), so his tests meet
        // items, walls and the torch beam but not the layer-2 triggers.
        AIDetector detector = Scene.Add<AIDetector>(owner, "_testMask", (LayerMask)((1 << 0) | (1 << Interactive) | (1 << HouseLayer) | (1 << BeamLayer)));
        // Host.GetField reads the detector's _scopeTest; the test is turned on and reaches 8 ahead
        // from eye height.
        AIDetector.ScopeTest scope = (AIDetector.ScopeTest)Host.GetField(detector, "_scopeTest");
        scope.enabled = true;
        scope.eyeLevel = Eye;
        scope.distance = 8f;

        GameObject fist = Scene.Make("Fist", new Vector3(0f, 1.3f, 0.2f), owner.transform);
        // The punch's mask is layer 0 alone, so the beam on layer 10 and the Interactive items are
        // not in it.
        PunchStrike punch = Scene.Add<PunchStrike>(fist,
            "_hitMethod", PunchStrike.HitMethod.All,
            "_distance", 1.2f,
            "_length", 1.5f,
            "_layerMask", (LayerMask)(1 << 0));
        MeleeController melee = Scene.Add<MeleeController>(owner, "_strike", punch);

        HomeOwner homeOwner = Scene.Add<HomeOwner>(owner, "_detector", detector);
        HomeOwner.Attack.Data attack = (HomeOwner.Attack.Data)Host.GetField(homeOwner, "_attacking");
        // The attack radius equals the punch's distance of 1.2, and the attack goes through the
        // MeleeController that holds this strike.
        attack.attackRadius = 1.2f;
        attack.melee = melee;
        return owner;
    }
    #endregion

    #region Thief and GUI
    /// <summary>
    /// The thief: controller, input, health, body, the camera with the torch, the checklist prefab
    /// with its texts and strike prefab, and the blood fader.
    /// </summary>
    private static void BuildThief()
    {
        // The thief starts in the hall at z -2, 0.02 above the floor, tagged Player; Program's
        // where command finds him by that tag.
        GameObject thief = Scene.Make("Thief", new Vector3(0f, 0.02f, -2f), null, Tags.Player);
        CharacterController body = thief.AddComponent<CharacterController>();
        body.center = new Vector3(0f, 0.9f, 0f);
        body.radius = 0.3f;
        body.height = 1.8f;
        thief.AddComponent<Health>();
        // _points is set to 30 on the Health found again on the thief.
        Scene.Set(thief.GetComponent<Health>(), "_points", 30f);

        GameObject head = Scene.Make("Head", new Vector3(0f, Eye, -2f), thief.transform);
        Camera camera = head.AddComponent<Camera>();
        // These are the checklist's points: the look-at point is 0.5 ahead of and 0.1 below the
        // eye, the pocket is at the right side 0.8 up.
        Transform lookAt = Scene.Make("LookAtPoint", new Vector3(0f, Eye - 0.1f, -1.5f), head.transform).transform;
        Transform pocket = Scene.Make("PocketPoint", new Vector3(0.3f, 0.8f, -1.9f), thief.transform).transform;
        Transform headJoint = Scene.Make("HeadJoint", new Vector3(0f, 0.3f, -2f), thief.transform).transform;
        Renderer model = Scene.Make("Body", new Vector3(0f, 0.9f, -2f), thief.transform).AddComponent<Renderer>();

        // The torch starts off; its beam is what the owner can see. The beam is a thin core of the
        // light, so it does not stand between the owner's eyes and the thief holding it.
        GameObject torchObject = Scene.Make("Torch", new Vector3(0.2f, Eye - 0.2f, -2f), head.transform);
        Light light = torchObject.AddComponent<Light>();
        light.enabled = false;
        // The beam's centre is 3 ahead of the torch (z 1 against -2). Turned 90 degrees about x,
        // the capsule's height axis points north, so its length of 6 spans from the torch to 6
        // ahead, with radius 0.15.
        GameObject beam = Scene.Make("Beam", new Vector3(0.2f, Eye - 0.2f, 1f), torchObject.transform, Tags.TorchLight, BeamLayer);
        beam.transform.rotation = Quaternion.AngleAxis(90f, Vector3.right);
        CapsuleCollider beamCollider = beam.AddComponent<CapsuleCollider>();
        beamCollider.isTrigger = true;
        beamCollider.height = 6f;
        beamCollider.radius = 0.15f;
        beamCollider.enabled = false;
        // The Torch gets the beam collider to resize, and its mask holds only the Interactive and
        // House layers.
        Torch torch = Scene.Add<Torch>(torchObject,
            "_beamCollider", beamCollider,
            "_resizeCollider", true,
            "_layerMask", (LayerMask)((1 << Interactive) | (1 << HouseLayer)));
        torch.enabled = false;

        ScreenFader blood = Scene.Add<ScreenFader>(Scene.Make("BloodEffect", Vector3.zero));

        ThiefController controller = Scene.Add<ThiefController>(thief,
            "_attachedCamera", camera,
            "_headTransform", head.transform);
        // The thief walks at his walk speed until Shift is first pressed.
        controller.movement.movement.maxForwardSpeed = 2.5f;
        ThiefController.Interaction interaction = (ThiefController.Interaction)Host.GetField(controller, "_interaction");
        // The mask holds layers 8 and 9 (768), so the thief's picks leave out his own beam and the
        // room triggers.
        interaction.pickMask = (1 << Interactive) | (1 << HouseLayer);
        interaction.pickDistance = 2.5f;
        interaction.holdDistance = 1f;
        interaction.torch = torch;
        ThiefController.Checklist checklist = (ThiefController.Checklist)Host.GetField(controller, "_checklist");
        checklist.checklistPrefab = BuildChecklist();
        checklist.lookAtPoint = lookAt;
        checklist.pocketPoint = pocket;
        ThiefController.Death death = (ThiefController.Death)Host.GetField(controller, "_death");
        death.hitSound = Scene.Sound(thief, "hit", 0.3f);
        death.modelRenderer = model;
        death.headJoint = headJoint;
        death.bloodEffect = blood;

        // Input is added last and points at the finished controller.
        Scene.Add<ThiefInput>(thief, "_controller", controller);
    }

    private static GameObject BuildChecklist()
    {
        // Both are prefabs: the checklist goes to the controller and the strike to the checklist.
        GameObject checklist = Host.CreatePrefab("Checklist");
        GameObject strike = Host.CreatePrefab("Strike");
        // The list has three targets; the money stack and the office key are not on it.
        Stealable.Identity[] items = { Stealable.Identity.Vase, Stealable.Identity.Painting, Stealable.Identity.Goldbar };
        ThiefChecklist.TargetItem[] targets = new ThiefChecklist.TargetItem[items.Length];
        for (int i = 0; i < items.Length; i++) {
            targets[i] = new ThiefChecklist.TargetItem();
            targets[i].itemIdentity = items[i];
            // The checklist rows are 0.05 apart, at y 0.1, 0.05 and 0.
            targets[i].textMesh = Scene.Make("ChecklistLine" + (i + 1), new Vector3(0f, 0.1f - 0.05f * i, 0f), checklist.transform).AddComponent<TextMesh>();
        }
        Scene.Add<ThiefChecklist>(checklist,
            "_strikePrefabs", new[] { strike },
            "_targetItems", targets);
        return checklist;
    }

    private static void BuildGUI()
    {
        GameObject gui = Scene.Make("GUI", Vector3.zero);
        Transform g = gui.transform;
        GUIText escaped = Scene.Text("EscapedText", "You escaped!", g);
        GUIText loot = Scene.Text("LootResultText", "", g);
        GUIText time = Scene.Text("EscapeTimeText", "", g);
        GUITextSequencer.Entry[] entries = new GUITextSequencer.Entry[3];
        GUIText[] texts = { escaped, loot, time };
        for (int i = 0; i < entries.Length; i++) {
            entries[i] = new GUITextSequencer.Entry();
            entries[i].text = texts[i];
            // The first text shows at once, and the loot and time texts each come after a 1 second
            // delay.
            entries[i].delay = i == 0 ? 0f : 1f;
        }
        GUITextSequencer escape = Scene.Add<GUITextSequencer>(Scene.Make("EscapeSequence", Vector3.zero, g), "_sequence", entries);

        // ThiefGUI gets the same loot and time texts as the escape sequence, and both start empty.
        Scene.Add<ThiefGUI>(gui,
            "_actionText", Scene.Text("ActionText", "", g),
            "_checklistHint", Scene.Text("ChecklistHint", "Hold 'Q' to look at your checklist", g),
            "_interactHint", Scene.Text("InteractHint", "Press 'Space' or click to interact", g),
            "_moveHint", Scene.Text("MoveHint", "Use 'W' 'A' 'S' 'D' to move", g),
            "_runHint", Scene.Text("RunHint", "Hold 'Shift' to run", g),
            "_torchHint", Scene.Text("TorchHint", "Press 'E' for your torch", g),
            "_pausedText", Scene.Text("PausedText", "Paused", g),
            "_escapeSequence", escape,
            "_failedMessage", Scene.Text("FailedMessage", "", g),
            "_lootResultText", loot,
            "_escapeTimeText", time,
            "_failedText", Scene.Text("FailedText", "You were caught!", g),
            "_retryText", Scene.Text("RetryText", "", g));
    }
    #endregion
}
