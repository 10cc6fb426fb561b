/*
 * Drives the house level through Host. BuildLevel registers a builder for scene 0 that creates the
 * floor, HUD, thief, house systems, owner prefab and floor graphs, then runs the test's own build
 * step; a Space press that reloads the level builds all of it again and raises loads. The thief
 * stands at the origin with his eyes at y 1.82, and Target puts each object 1 m away at a heading.
 * Look turns him to a heading, ActionAt reads the HUD's action text and Use presses Space there.
 * Owner tests spawn the owner at once with Spawn and step frames in capped loops until a state is
 * reached, and Dispose fails any test that logged a line starting with Exception.
 */
using System;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>
/// The house level: doors and drawers, lights and the breaker box, the safe, the
/// owner's arrival, the owner, the game's flow, the intro and the thief's hands.
/// </summary>
public class HouseTests : IDisposable
{
    public HouseTests() { Host.Reset(); }

    /// <summary>No script threw while the test ran.</summary>
    public void Dispose() { Assert.DoesNotContain(Host.Logs, line => line.StartsWith("Exception")); }

    #region Doors and drawers
    /// <summary>
    /// At 90 degrees a second, half a second opens the door about 45 degrees. The close started
    /// mid-swing brings it back to 0 within the next second and leaves isOpen false.
    /// </summary>
    [Fact]
    public void ACloseMidSwingTakesOverAndTheDoorEndsShut()
    {
        Door door = null;
        Scene(() => door = Add<Door>(new GameObject("Door"), "_speed", 90f));

        door.DoOpen();
        Host.Run(0.5f);
        Assert.InRange(door.transform.localEulerAngles.y, 40f, 50f);
        door.DoClose();
        Host.Run(1f);
        Assert.False(door.isOpen);
        Assert.Equal(0f, door.transform.localEulerAngles.y, 1);
    }

    /// <summary>
    /// Headings around the thief are: plain door 0, locked office door 90, drawer 180 and office
    /// key 270. Use on a locked door changes nothing. Taking the key turns the office's action into
    /// Unlock, and then the first Use only unlocks the door while a second Use opens it.
    /// </summary>
    [Fact]
    public void ThiefTogglesADoorALockedDoorStaysShutTheOfficeKeyUnlocksTheOfficeAndADrawerSlides()
    {
        Door door = null, office = null;
        SlideDrawer drawer = null;
        Level l = BuildLevel(1000f, lv => {
            door = DoorAt("Door", Tags.Door, 0f, false);
            office = DoorAt("Office", Tags.OfficeDoor, 90f, true);
            GameObject front = Target("DrawerFront", Tags.Drawer, 180f);
            // Under a turned cabinet: the drawer still slides along its own forward axis.
            GameObject cabinet = new GameObject("Cabinet");
            cabinet.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
            drawer = Add<SlideDrawer>(Child(cabinet, "Drawer"), "_slideDistance", 0.3f);
            drawer.transform.position = front.transform.position;
            front.transform.parent = drawer.transform;
            Item("Key", Tags.OfficeKey, 270f, Stealable.Identity.OfficeKey, 0f);
        });

        Assert.Equal("Open", ActionAt(l, 0f));
        Use(l, 0f);
        Host.Run(1f);
        Assert.True(door.isOpen);
        Assert.Equal(90f, door.transform.localEulerAngles.y, 1);
        Assert.Equal("Close", ActionAt(l, 0f));
        Use(l, 0f);
        Host.Run(1f);
        Assert.False(door.isOpen);
        Assert.Equal(0f, door.transform.localEulerAngles.y, 1);

        Assert.Equal("Locked", ActionAt(l, 90f));
        Use(l, 90f);
        Host.Run(1f);
        Assert.False(office.isOpen);

        Assert.Equal("Take 'Office Key'", ActionAt(l, 270f));
        Use(l, 270f);
        Assert.True(l.thief.hasOfficeKey);
        Assert.Equal("Unlock", ActionAt(l, 90f));
        Use(l, 90f);
        Assert.False(office.isLocked);
        Assert.False(office.isOpen);
        Use(l, 90f);
        Assert.True(office.isOpen);

        Assert.Equal("Open", ActionAt(l, 180f));
        Use(l, 180f);
        Host.Run(2f);
        Assert.True(drawer.isOpen);
        // With a slide distance of 0.3, the drawer moves from z = -1 to -0.7 when it opens and
        // back again when it shuts.
        Assert.Equal(-0.7f, drawer.transform.position.z, 1);
        Assert.Equal("Close", ActionAt(l, 180f));
        Use(l, 180f);
        Host.Run(2f);
        Assert.False(drawer.isOpen);
        Assert.Equal(-1f, drawer.transform.position.z, 1);

        // Shut at once: the close takes over and the drawer ends shut.
        Use(l, 180f);
        Use(l, 180f);
        Host.Run(2f);
        Assert.Equal(-1f, drawer.transform.position.z, 1);
    }

    #endregion

    #region Lights and the breaker box
    /// <summary>
    /// Hall's switch sits under the House and Shed's at the scene root; the green wire is at 90 and
    /// the red wire at 180. The switch shows Turn On or Turn Off by state. Once the green wire cuts
    /// house power it shows No Power and the hall light goes off.
    /// </summary>
    [Fact]
    public void SwitchTogglesItsLightsGreenCutsHousePowerAndRedSetsOffTheAlarmAndHalvesTheCountdown()
    {
        Light hall = null, shed = null;
        LightSwitch shedSwitch = null;
        Level l = BuildLevel(100f, lv => {
            SwitchAt("Hall", 0f, lv.house.transform, out hall);
            shedSwitch = SwitchAt("Shed", 45f, null, out shed);
            WireAt(lv, BreakerBox.Wire.Green, 90f);
            WireAt(lv, BreakerBox.Wire.Red, 180f);
        });
        Assert.False(hall.enabled);

        Assert.Equal("Turn On", ActionAt(l, 0f));
        Use(l, 0f);
        Assert.True(hall.enabled);
        Assert.Equal("Turn Off", ActionAt(l, 0f));

        Assert.Equal("Disconnect", ActionAt(l, 90f));
        Use(l, 90f);
        Assert.False(l.house.hasPower);
        Assert.False(hall.enabled);
        Assert.Equal("No Power", ActionAt(l, 0f));
        // Switches not under the House keep their power.
        shedSwitch.DoToggle();
        Assert.True(shed.enabled);

        Look(l, 180f);
        // The countdown is read just before the cut; after the red wire it must be half of that
        // value, less at most 0.1 s for time passing.
        float before = l.house.ownerArrivalCount;
        Press(KeyCode.Space);
        Assert.InRange(l.house.ownerArrivalCount, before / 2f - 0.1f, before / 2f);
        Assert.True(l.alarm.isActivated);
        Assert.True(l.blinker.isBlinking);
        // The siren is the AudioSource on the House object, handed to the alarm as its activated
        // sound.
        Assert.True(l.house.GetComponent<AudioSource>().isPlaying);
    }

    /// <summary>
    /// Red first: the 100 s countdown, a fraction of a second in, halves to between 45 and 50, and
    /// cutting red again moves it by no more than 0.1 s. A second level cuts blue first, after
    /// which red neither sets off the alarm nor halves the countdown.
    /// </summary>
    [Fact]
    public void BlueWireFirstMakesRedHarmlessAndAWireCutsOnlyOnce()
    {
        Level l = BuildLevel(100f, lv => {
            WireAt(lv, BreakerBox.Wire.Red, 0f);
            WireAt(lv, BreakerBox.Wire.Blue, 90f);
        });
        Use(l, 0f);
        float halved = l.house.ownerArrivalCount;
        Use(l, 0f);
        Assert.InRange(l.house.ownerArrivalCount, halved - 0.1f, halved);
        Assert.InRange(halved, 45f, 50f);

        // Blue disables the alarm that red set off.
        Use(l, 90f);
        Assert.True(l.alarm.isDisabled);
        Assert.False(l.blinker.isBlinking);

        // BuildLevel registers a new builder for scene 0 and loads it, so m is a fresh level.
        Level m = BuildLevel(100f, lv => {
            WireAt(lv, BreakerBox.Wire.Red, 0f);
            WireAt(lv, BreakerBox.Wire.Blue, 90f);
        });
        Use(m, 90f);
        Use(m, 0f);
        Assert.False(m.alarm.isActivated);
        Assert.False(m.blinker.isBlinking);
        Assert.InRange(m.house.ownerArrivalCount, 99f, 100f);
    }
    #endregion

    #region The game's flow
    /// <summary>
    /// The checklist holds only Vase and TV, so the front door reads Keep Searching! until both are
    /// taken and Escape! after. Cash counts toward the loot but not toward the list, and the loot
    /// is 200 + 300 + 50 = 550.
    /// </summary>
    [Fact]
    public void EscapeEndsTheLevelWithItsResultsAndSpacePlaysItAgain()
    {
        Level l = BuildLevel(100f, lv => {
            Item("Vase", Tags.Item, 0f, Stealable.Identity.Vase, 200f);
            Item("TV", Tags.Item, 90f, Stealable.Identity.TV, 300f);
            Item("Cash", Tags.Item, 180f, Stealable.Identity.MoneyStack, 50f);
            Target("FrontDoor", Tags.FrontDoor, 270f);
        });
        Assert.Equal("Keep Searching!", ActionAt(l, 270f));
        Use(l, 0f);
        Use(l, 90f);
        Use(l, 180f);
        // One second lets the pickups finish before the door is looked at again.
        Host.Run(1f);
        Assert.Equal("Escape!", ActionAt(l, 270f));

        Use(l, 270f);
        float count = l.house.ownerArrivalCount;
        Assert.False(l.thief.GetComponent<ThiefInput>().enabled);
        Assert.True(l.retry.enabled);
        Assert.Equal("Press 'Space' play again", l.retry.text);
        // The results sequence shows Escaped with no delay, the loot after 1 s and the time after
        // another 1 s, so 2.5 s covers all three. The escape came a little over 1 s into play,
        // shown as 1 seconds.
        Host.Run(2.5f);
        Assert.True(l.loot.enabled);
        Assert.Equal("with $550 of loot", l.loot.text);
        Assert.True(l.time.enabled);
        Assert.Equal("0 minutes 1 seconds", l.time.text);
        // The countdown stays frozen after the escape.
        Assert.Equal(count, l.house.ownerArrivalCount);
        // loads counts runs of the scene builder: 1 after BuildLevel and 2 once Space has reloaded
        // the level.
        Assert.Equal(1, l.loads);

        Press(KeyCode.Space);
        Assert.Equal(2, l.loads);
        Assert.True(l.thief.GetComponent<ThiefInput>().enabled);
        Assert.False(l.retry.enabled);
    }

    /// <summary>
    /// Health starts at 3, so the 1 point hit leaves the thief standing and the 2 point hit subdues
    /// him. The blood flash is cut to 0.1 s so it has finished within these runs.
    /// </summary>
    [Fact]
    public void DeathFailsTheLevelLeavesTheBloodAndSpaceRetries()
    {
        Level l = BuildLevel(100f, lv => { });
        Host.SetField(l.blood, "_length", 0.1f);
        l.health.DealDamage(1f);
        Host.Run(0.3f);
        l.health.DealDamage(2f);
        Host.Run(3f);

        Assert.True(l.thief.isSubdued);
        Assert.True(l.blood.isFadedOut);
        Assert.False(l.thief.GetComponent<ThiefInput>().enabled);
        Assert.True(l.failed.enabled);
        Assert.Equal("Press 'Space' to Retry", l.retry.text);
        // Once the level has failed, the countdown holds still.
        float count = l.house.ownerArrivalCount;
        Host.Run(1f);
        Assert.Equal(count, l.house.ownerArrivalCount);

        Press(KeyCode.Space);
        Assert.Equal(2, l.loads);
        Assert.False(l.thief.isSubdued);
    }

    /// <summary>
    /// Escape toggles the pause: the paused text shows, thief input and the Clock are disabled and
    /// the countdown holds. After resuming, one second of play takes about one second off the
    /// countdown.
    /// </summary>
    [Fact]
    public void EscapePausesAndUnpausesTheLevel()
    {
        Level l = BuildLevel(100f, lv => { });
        Clock clock = ((Clock[])UnityEngine.Object.FindObjectsOfType(typeof(Clock)))[0];
        Host.Run(1f);

        Press(KeyCode.Escape);
        float count = l.house.ownerArrivalCount;
        Host.Run(1f);
        Assert.True(l.paused.enabled);
        Assert.False(l.thief.GetComponent<ThiefInput>().enabled);
        Assert.False(clock.enabled);
        Assert.Equal(count, l.house.ownerArrivalCount);

        Press(KeyCode.Escape);
        Host.Run(1f);
        Assert.False(l.paused.enabled);
        Assert.True(l.thief.GetComponent<ThiefInput>().enabled);
        Assert.True(clock.enabled);
        Assert.InRange(l.house.ownerArrivalCount, count - 1.1f, count - 0.9f);
    }
    #endregion

    #region The owner's arrival
    /// <summary>
    /// With a 2 s countdown, 1 s runs, the 3 s pause adds nothing and 1.1 s more ends it, so the
    /// owner is home, the count is 0 and the car clip plays. Pausing about 1.1 s into the 2 s clip
    /// stops it before any owner exists. After resuming, 0.5 s does not finish the clip, but 1 s
    /// more does, and the owner is then created on the ground graph near the spawner at (0, 1.02,
    /// 8) and is inside.
    /// </summary>
    [Fact]
    public void CountdownPlaysTheArrivalAndCreatesTheOwnerWhenItEndsAndPausingHoldsIt()
    {
        Level l = BuildLevel(2f, lv => Nodes(lv.ground, new Vector3(-3f, 0f, 8f), new Vector3(3f, 0f, 8f)));
        Host.Run(1f);
        Press(KeyCode.Escape);
        Host.Run(3f);
        Assert.False(l.house.isOwnerHome);
        Press(KeyCode.Escape);
        Host.Run(1.1f);
        Assert.True(l.house.isOwnerHome);
        Assert.True(l.arrivalSound.isPlaying);
        Assert.Equal(0f, l.house.ownerArrivalCount);

        Host.Run(1f);
        Press(KeyCode.Escape);
        Host.Run(3f);
        Assert.False(l.arrivalSound.isPlaying);
        Assert.Null(Owner());
        Press(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.True(l.arrivalSound.isPlaying);
        Assert.False(l.house.isOwnerInside);
        Host.Run(1f);
        HomeOwner owner = Owner();
        Assert.NotNull(owner);
        Assert.True(l.house.isOwnerInside);
        Assert.Same(l.ground, owner.graph);
        Assert.True(Vector3.Distance(new Vector3(0f, 1.02f, 8f), owner.transform.position) < 0.5f);
    }

    /// <summary>
    /// The 0.5 s countdown runs out while the items are taken, so the arrival is under way when the
    /// thief escapes; 5 s later no owner has been created.
    /// </summary>
    [Fact]
    public void AnEscapeCancelsTheArrival()
    {
        Level l = BuildLevel(0.5f, lv => {
            Item("Vase", Tags.Item, 0f, Stealable.Identity.Vase, 200f);
            Item("TV", Tags.Item, 90f, Stealable.Identity.TV, 300f);
            Target("FrontDoor", Tags.FrontDoor, 270f);
        });
        Use(l, 0f);
        Use(l, 90f);
        Host.Run(0.5f);
        Assert.True(l.spawner.isSpawning);
        Assert.Equal("Escape!", ActionAt(l, 270f));
        Use(l, 270f);
        Host.Run(5f);
        Assert.Null(Owner());
        Assert.False(l.house.isOwnerInside);
    }
    #endregion

    #region The owner
    /// <summary>Spawns the owner at once at the spawner, facing along the heading.</summary>
    private static HomeOwner Spawn(Level l, Vector3 at, float yaw)
    {
        // DoInstantSpawn skips the countdown and the arrival, so the spawner's pose at the moment
        // of the call is where the owner starts.
        l.spawner.transform.position = at;
        l.spawner.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        l.house.DoInstantSpawn();
        return Owner();
    }

    /// <summary>A wall between the thief at the origin and the owner's side of the house.</summary>
    private static void Wall()
    {
        // The House layer is in the owner's test mask, so this wall at z = 4 blocks his view from
        // z = 8 of the thief at the origin.
        Box("Wall", "Untagged", HouseLayer, new Vector3(0f, 1f, 4f), new Vector3(30f, 3f, 0.3f));
    }

    /// <summary>A door whose panel stands 0.8 m from its hinge, across the owner's path when shut.</summary>
    private static Door PathDoor(string tag, Vector3 hinge, float closedYaw)
    {
        Door door = new GameObject(tag).AddComponent<Door>();
        door.transform.position = hinge;
        door.transform.rotation = Quaternion.Euler(0f, closedYaw, 0f);
        // The panel carries the door's tag on the Interactive layer at y 1.82, which is the
        // owner's eye height of 1.02 + 0.8. With a closed yaw of 0, its local -0.8 on z puts it
        // 0.8 m from the hinge along -z.
        GameObject panel = Box(tag + "Panel", tag, Interactive, hinge, new Vector3(0.3f, 0.3f, 0.3f));
        panel.transform.parent = door.transform;
        panel.transform.localPosition = new Vector3(0f, 0f, -0.8f);
        return door;
    }

    /// <summary>
    /// The owner starts 8 m in front of the thief, facing him and inside his 12 m scope. For up to
    /// 900 frames, until the thief is subdued, the loop notes whether Chase was ever the state and
    /// whether the blood overlay reported faded out while the thief was still standing. It then
    /// expects Attack, a distance under 2.5 m, the fail screen and a disabled owner.
    /// </summary>
    [Fact]
    public void OwnerChasesTheThiefHeSeesAndHisHitsFlashTheBloodUntilTheThiefIsSubdued()
    {
        Level l = BuildLevel(1000f, lv => Nodes(lv.ground, new Vector3(-3f, 1.02f, 8f), new Vector3(3f, 1.02f, 8f)));
        HomeOwner owner = Spawn(l, new Vector3(0f, 1.02f, 8f), 180f);
        bool chased = false, flashed = false;
        for (int i = 0; i < 900 && !l.thief.isSubdued; i++) {
            Host.Step();
            chased |= owner.CurrentState is HomeOwner.Chase;
            flashed |= l.blood.isFadedOut && !l.thief.isSubdued;
        }

        Assert.True(chased);
        Assert.True(flashed);
        Assert.True(l.thief.isSubdued);
        Assert.True(owner.CurrentState is HomeOwner.Attack);
        Assert.True(Vector3.Distance(owner.position, l.thief.transform.position) < 2.5f);
        Assert.True(l.failed.enabled);
        Assert.False(owner.enabled);
        Host.Run(3f);
        Assert.True(l.blood.isFadedOut);
    }

    /// <summary>
    /// The wall hides the thief, so the owner searches along nodes at (0, 8), (6, 8) and (6, 9.5).
    /// The trigger room spans x 4 to 8 and z 7 to 11, holding the last two nodes and the switch,
    /// whose light starts off. The loop stops once he turns the light on; he is then in ToggleLight
    /// with Room as his room, and half a second later he is back in Search.
    /// </summary>
    [Fact]
    public void OwnerSearchesIntoADarkRoomAndSwitchesOnItsLight()
    {
        Light light = null;
        LightSwitch lswitch = null;
        Level l = BuildLevel(1000f, lv => {
            Wall();
            Nodes(lv.ground, new Vector3(0f, 1.02f, 8f), new Vector3(6f, 1.02f, 8f), new Vector3(6f, 1.02f, 9.5f));
            lswitch = Add<LightSwitch>(new GameObject("Switch"), "_lights", new[] { light = new GameObject("RoomLight").AddComponent<Light>() });
            lswitch.transform.position = new Vector3(6f, 1.5f, 9.8f);
            GameObject room = Box("Room", "Untagged", 0, new Vector3(6f, 1f, 9f), new Vector3(4f, 3f, 4f));
            room.GetComponent<BoxCollider>().isTrigger = true;
            Add<HouseRoom>(room, "_lightSwitch", lswitch);
        });
        HomeOwner owner = Spawn(l, new Vector3(0f, 1.02f, 8f), 90f);
        bool searched = false;
        for (int i = 0; i < 1200 && !lswitch.isTurnedOn; i++) {
            Host.Step();
            searched |= owner.CurrentState is HomeOwner.Search && owner.position.x > 1f;
        }

        Assert.True(searched);
        Assert.True(lswitch.isTurnedOn);
        Assert.True(light.enabled);
        Assert.True(owner.CurrentState is HomeOwner.ToggleLight);
        Assert.Equal("Room", owner.room.name);
        Host.Run(0.5f);
        Assert.True(owner.CurrentState is HomeOwner.Search);
    }

    /// <summary>
    /// The locked plain door stands at x = 2 across the path to (8, 8), and the cabinet door at x =
    /// 5 is opened first. By the time the owner reaches x = 7 he is expected to have unlocked and
    /// opened the first door and shut the cabinet door.
    /// </summary>
    [Fact]
    public void OwnerOpensClosedDoorsInHisWayAndShutsOpenCabinetDoors()
    {
        Door door = null, cabinet = null;
        Level l = BuildLevel(1000f, lv => {
            Wall();
            Nodes(lv.ground, new Vector3(0f, 1.02f, 8f), new Vector3(8f, 1.02f, 8f));
            door = PathDoor(Tags.Door, new Vector3(2f, 1.82f, 8.8f), 0f);
            Host.SetField(door, "_isLocked", true);
            cabinet = PathDoor(Tags.CabinetDoor, new Vector3(5f, 1.82f, 8.8f), -90f);
        });
        cabinet.DoOpen();
        HomeOwner owner = Spawn(l, new Vector3(0f, 1.02f, 8f), 90f);
        for (int i = 0; i < 900 && owner.position.x < 7f; i++) {
            Host.Step();
        }

        Assert.True(owner.position.x >= 7f);
        Assert.False(door.isLocked);
        Assert.True(door.isOpen);
        Assert.False(cabinet.isOpen);
    }

    /// <summary>
    /// The stairs transition at x = 6 has a node of floor1 as its entry point. Either a floor
    /// change or a search for a target on floor 1 puts the owner in FloorChange, and the loop runs
    /// until his graph changes. He is then expected within 0.6 m of (8, 8) on the flat, either in
    /// LookAround or in Search heading for (8, 12).
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OwnerTakesTheStairsTransitionOntoTheOtherFloor(bool towardTarget)
    {
        AIGraphTransition stairs = null;
        Level l = BuildLevel(1000f, lv => {
            Wall();
            Nodes(lv.ground, new Vector3(0f, 1.02f, 8f), new Vector3(4f, 1.02f, 8f));
            // The top of the stairs, level with the owner here: the test house has no flight to climb.
            Nodes(lv.floor1, new Vector3(8f, 1.02f, 8f), new Vector3(8f, 1.02f, 12f));
            GameObject go = Child(lv.ground.gameObject, "Stairs");
            go.transform.position = new Vector3(6f, 1.02f, 8f);
            stairs = Add<AIGraphTransition>(go, "_label", "Stairs", "_targetGraph", lv.floor1,
                "_entryPoint", lv.floor1.GetComponentInChildren<AINode>());
            // _connections is read and rewritten through Host: the first link is kept and a second
            // joins the node at (4, 8) to the stairs.
            AIGraph.Connection[] links = (AIGraph.Connection[])Host.GetField(lv.ground, "_connections");
            Host.SetField(lv.ground, "_connections", new[] { links[0], new AIGraph.Connection { node1 = links[0].node2, node2 = stairs } });
        });
        HomeOwner owner = Spawn(l, new Vector3(0f, 1.02f, 8f), 90f);
        Host.Run(0.5f);
        if (towardTarget) {
            // A search for a target upstairs takes the stairs and searches on toward it there.
            owner.DoSearch(new Vector3(8f, 4f, 12f));
        } else {
            owner.DoChangeFloor();
        }
        Assert.True(owner.CurrentState is HomeOwner.FloorChange);
        for (int i = 0; i < 900 && owner.graph == l.ground; i++) {
            Host.Step();
        }

        Assert.Same(l.floor1, owner.graph);
        Assert.True(Vector3.Distance(AIHelper.FlattenY(owner.position), new Vector3(8f, 0f, 8f)) <= 0.6f);
        if (towardTarget) {
            Assert.True(owner.CurrentState is HomeOwner.Search);
            Near(new Vector3(8f, 1.02f, 12f), owner.movement.destination);
        } else {
            Assert.True(owner.CurrentState is HomeOwner.LookAround);
        }
    }

    /// <summary>
    /// Searching the two-node path, the owner is expected to start looking around between 10 and 12
    /// s of game time. He should then turn more than 30 degrees within 3.5 s and return to Search
    /// within a further second.
    /// </summary>
    [Fact]
    public void OwnerLooksAroundAtANodeOnceHisLookTimerHasRunAndThenSearchesOn()
    {
        Level l = BuildLevel(1000f, lv => {
            Wall();
            Nodes(lv.ground, new Vector3(0f, 1.02f, 8f), new Vector3(3f, 1.02f, 8f));
        });
        HomeOwner owner = Spawn(l, new Vector3(0f, 1.02f, 8f), 90f);
        for (int i = 0; i < 900 && !(owner.CurrentState is HomeOwner.LookAround); i++) {
            Host.Step();
        }
        Assert.True(owner.CurrentState is HomeOwner.LookAround);
        Assert.InRange(Time.time, 10f, 12f);

        Vector3 facing = owner.transform.forward;
        Host.Run(3.5f);
        Assert.True(owner.CurrentState is HomeOwner.LookAround);
        Assert.True(Vector3.Angle(facing, owner.transform.forward) > 30f);
        Host.Run(1f);
        Assert.True(owner.CurrentState is HomeOwner.Search);
    }

    /// <summary>
    /// The owner is disabled so he stays put, and ShouldChase is called directly. The room trigger
    /// spans x -3 to 3 and z -2 to 10, so it holds both of them. With the owner at z = 4 facing -z,
    /// the thief 4 m ahead is not chased in the dark, but he is with his torch on or the room light
    /// on. From 1.5 m behind, he is chased with 2 as the third argument but not with 0.5; out of
    /// the room at z = -4 he is chased in plain sight.
    /// </summary>
    [Fact]
    public void OwnerSeesAThiefInHisDarkRoomOnlyByTorchLightOrCloseByAndOutsideItAlways()
    {
        LightSwitch lswitch = null;
        Level l = BuildLevel(1000f, lv => {
            Nodes(lv.ground, new Vector3(0f, 1.02f, 8f), new Vector3(3f, 1.02f, 8f));
            lswitch = Add<LightSwitch>(new GameObject("Switch"), "_lights", new[] { new GameObject("RoomLight").AddComponent<Light>() });
            GameObject room = Box("Room", "Untagged", 0, new Vector3(0f, 1f, 4f), new Vector3(6f, 3f, 12f));
            room.GetComponent<BoxCollider>().isTrigger = true;
            Add<HouseRoom>(room, "_lightSwitch", lswitch);
        });
        HomeOwner owner = Spawn(l, new Vector3(0f, 1.02f, 4f), 180f);
        owner.enabled = false;
        Host.Run(0.1f);
        AIDetectInfo detect;
        Assert.Same(owner.room, l.thief.room);

        // 4 m away in plain view, in the dark.
        Assert.False(HomeOwner.Search.ShouldChase(owner, Tags.Player, 2f, out detect));
        l.thief.DoToggleTorch();
        Assert.True(HomeOwner.Search.ShouldChase(owner, Tags.Player, 2f, out detect));
        l.thief.DoToggleTorch();
        lswitch.DoTurnOn();
        Assert.True(HomeOwner.Search.ShouldChase(owner, Tags.Player, 2f, out detect));
        lswitch.DoTurnOff();

        // Right behind him in the dark room.
        l.thief.transform.position = new Vector3(0f, 1.02f, 5.5f);
        Host.Run(0.1f);
        Assert.True(HomeOwner.Search.ShouldChase(owner, Tags.Player, 2f, out detect));
        Assert.False(HomeOwner.Search.ShouldChase(owner, Tags.Player, 0.5f, out detect));

        // Out of the room, in view.
        l.thief.transform.position = new Vector3(0f, 1.02f, -4f);
        Host.Run(0.1f);
        // The 0.1 s run lets the room trigger set the thief's room to null.
        Assert.Null(l.thief.room);
        Assert.True(HomeOwner.Search.ShouldChase(owner, Tags.Player, 2f, out detect));
    }

    /// <summary>
    /// Turning the capsule 90 degrees about x moves its default y axis onto z, so with height 10
    /// centred 5 m out the beam spans 0 to 10 m north. The owner starts 15 m away, beyond his 12 m
    /// sight range, so only the tagged beam can draw him; within 600 frames he logs the torch
    /// search and reaches Chase.
    /// </summary>
    [Fact]
    public void OwnerSearchesTowardTheTorchWhoseBeamHeSeesAndFindsTheThief()
    {
        Level l = BuildLevel(1000f, lv => {
            Nodes(lv.ground, new Vector3(3f, 1.02f, 15f), new Vector3(0f, 1.02f, 3f));
            // The beam, a child of the torch, shines 10 m north; the thief is out of the owner's sight range.
            GameObject beam = Child(lv.torch.gameObject, "Beam");
            beam.tag = Tags.TorchLight;
            beam.transform.localPosition = new Vector3(0f, 0f, 5f);
            beam.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.right);
            CapsuleCollider c = beam.AddComponent<CapsuleCollider>();
            c.isTrigger = true;
            c.radius = 0.15f;
            c.height = 10f;
            Host.SetField(lv.torch, "_beamCollider", c);
        });
        l.thief.DoToggleTorch();
        HomeOwner owner = Spawn(l, new Vector3(3f, 1.02f, 15f), 200f);
        for (int i = 0; i < 600 && !(owner.CurrentState is HomeOwner.Chase); i++) {
            Host.Step();
        }

        Assert.Contains("Searching for torch light!", Host.Logs);
        Assert.True(owner.CurrentState is HomeOwner.Chase);
    }
    #endregion

    #region The safe
    /// <summary>
    /// Holds what BuildSafe creates, so tests can press buttons and check the display, the door and
    /// the alarm.
    /// </summary>
    private class Safe
    {
        public SafePuzzle puzzle;
        public Door door;
        public TextMesh display;
        public SilentAlarm alarm;
        public LightBlinker blinker;
        public Light alarmLight;
        public SafeButton[] buttons = new SafeButton[12];
    }

    /// <summary>
    /// Each SafeButton's enum value is its index in buttons, which Enter relies on. One Host.Step
    /// after building lets the components start, after which the display shows four stars and the
    /// door is locked.
    /// </summary>
    private static Safe BuildSafe(int code, int maxErrors)
    {
        Safe s = new Safe();
        Scene(() => {
            GameObject root = new GameObject("Safe");
            SafeCombination combination = Add<SafeCombination>(Child(root, "Note"), "_combination", code);
            Host.SetField(combination, "_textMesh", combination.gameObject.AddComponent<TextMesh>());
            s.display = Child(root, "Display").AddComponent<TextMesh>();
            s.door = Add<Door>(Child(root, "SafeDoor"));
            s.alarmLight = new GameObject("AlarmLight").AddComponent<Light>();
            s.blinker = Add<LightBlinker>(new GameObject("Blinker"), "_lights", new[] { s.alarmLight }, "_interval", 0.5f);
            s.alarm = Add<SilentAlarm>(new GameObject("Alarm"), "_blinker", s.blinker);
            for (int i = 0; i < 12; i++) {
                s.buttons[i] = Add<SafeButton>(Child(root, "Button" + i), "_button", (SafeButton.Button)i);
            }
            s.puzzle = Add<SafePuzzle>(root, "_combination", combination, "_silentAlarm", s.alarm, "_maxErrors", maxErrors,
                "_combinationDisplay", s.display, "_successSound", root.AddComponent<AudioSource>());
        });
        Host.Step();
        return s;
    }

    private static void Enter(Safe s, params SafeButton.Button[] buttons)
    {
        // A frame is stepped after each press, so the puzzle handles one press per frame.
        foreach (SafeButton.Button b in buttons) {
            s.buttons[(int)b].DoPress();
            Host.Step();
        }
    }

    [Fact]
    public void RightCodeUnlocksTheSafeDoorAndShowsOpen()
    {
        Safe s = BuildSafe(2569, 1);
        Assert.True(s.door.isLocked);
        Assert.Equal("****", s.display.text);

        // Digits fill the display from the left, so 2, 5, 6 show as 256*.
        Enter(s, SafeButton.Button.Button_2, SafeButton.Button.Button_5, SafeButton.Button.Button_6);
        Assert.Equal("256*", s.display.text);
        Enter(s, SafeButton.Button.Button_9, SafeButton.Button.OK);

        Assert.Equal("OPEN", s.display.text);
        Assert.True(s.puzzle.isUnlocked);
        Assert.False(s.door.isLocked);
        s.door.DoToggle();
        Assert.True(s.door.isOpen);
        Assert.False(s.alarm.isActivated);
    }

    /// <summary>
    /// With a limit of 3, a short code on OK is error 1 and a wrong full code on OK is error 2, and
    /// the alarm stays off. A fifth digit is error 3 without waiting for OK, and it sets off the
    /// alarm. The blinker then toggles the light every 0.5 s: on at once, off after 0.5 s and on
    /// again after 1 s. DoDisable stops the blinking and leaves the light off.
    /// </summary>
    [Fact]
    public void WrongShortOrLongCodeShowsErrorAndTheErrorLimitSetsOffTheAlarm()
    {
        Safe s = BuildSafe(2569, 3);

        // Short code: right digits but too few.
        Enter(s, SafeButton.Button.Button_2, SafeButton.Button.Button_5, SafeButton.Button.OK);
        Assert.Equal("ERROR", s.display.text);
        // A wrong digit is only reported on OK.
        Enter(s, SafeButton.Button.Reset, SafeButton.Button.Button_2, SafeButton.Button.Button_4,
            SafeButton.Button.Button_6, SafeButton.Button.Button_9);
        Assert.Equal("2469", s.display.text);
        Enter(s, SafeButton.Button.OK);
        Assert.Equal("ERROR", s.display.text);
        Assert.False(s.alarm.isActivated);
        Assert.False(s.blinker.isBlinking);

        // A fifth digit is the third error, which sets off the alarm; its light blinks.
        Enter(s, SafeButton.Button.Reset, SafeButton.Button.Button_2, SafeButton.Button.Button_5,
            SafeButton.Button.Button_6, SafeButton.Button.Button_9, SafeButton.Button.Button_1);
        Assert.Equal("ERROR", s.display.text);
        Assert.True(s.door.isLocked);
        Assert.True(s.alarm.isActivated);
        Assert.True(s.blinker.isBlinking);
        Assert.True(s.alarmLight.enabled);
        Host.Run(0.5f);
        Assert.False(s.alarmLight.enabled);
        Host.Run(0.5f);
        Assert.True(s.alarmLight.enabled);

        s.alarm.DoDisable();
        Assert.False(s.blinker.isBlinking);
        Assert.False(s.alarmLight.enabled);
    }
    #endregion

    #region Intro
    /// <summary>
    /// Scene 1 is registered only to record that it loads. The start sequence shows the title after
    /// 1 s, and the Space pressed at 0.5 s is ignored. After the second Space, the exit text
    /// appears after 0.5 s and the load comes 1 s later, so at +1 s the exit text shows with
    /// nothing loaded, and by +2 s level 1 has loaded.
    /// </summary>
    [Fact]
    public void IntroPlaysItsStartWaitsForSpacePlaysItsExitAndLoadsLevelOne()
    {
        GUIText title = null, exit = null;
        bool gameLoaded = false;
        Host.RegisterScene(1, () => gameLoaded = true);
        Scene(() => {
            title = new GameObject("Title").AddComponent<GUIText>();
            exit = new GameObject("Exit").AddComponent<GUIText>();
            GUITextSequencer start = Add<GUITextSequencer>(new GameObject("Start"), "_sequence",
                new[] { new GUITextSequencer.Entry { delay = 1f, text = title } });
            GUITextSequencer exitText = Add<GUITextSequencer>(new GameObject("ExitText"), "_sequence",
                new[] { new GUITextSequencer.Entry { delay = 0.5f, text = exit } });
            SequenceSequencer exitSequence = Add<SequenceSequencer>(new GameObject("ExitSequence"), "_sequences",
                new[] { new SequenceSequencer.Sequence { sequence = exitText, delayTilNext = 1f } });
            Add<IntroController>(new GameObject("Intro"), "_startSequencer", start, "_exitSequencer", exitSequence);
        });

        Host.Run(0.5f);
        Assert.False(title.enabled);
        // Space is ignored while the start sequence plays.
        Press(KeyCode.Space);
        Host.Run(1f);
        Assert.True(title.enabled);
        Assert.False(exit.enabled);

        Press(KeyCode.Space);
        Host.Run(1f);
        Assert.True(exit.enabled);
        Assert.False(gameLoaded);
        Host.Run(1f);
        Assert.True(gameLoaded);
        Assert.Equal(1, Application.loadedLevel);
    }
    #endregion

    #region The house level
    /// <summary>
    /// These are the layers for interactive objects and for house geometry; the thief's pick mask
    /// holds both, and the owner's test mask holds the house layer.
    /// </summary>
    private const int Interactive = 8, HouseLayer = 9;

    /// <summary>The house level as the game joins it: the House, its breaker box and alarm, the owner's
    /// spawner, the thief with his checklist, torch and blood overlay, and the HUD.</summary>
    private class Level
    {
        public House house;
        public ThiefController thief;
        public Health health;
        public ScreenFader blood;
        public Torch torch;
        public ThiefGUI gui;
        public GUIText action, paused, failed, retry, loot, time, moveHint, torchHint, checklistHint, interactHint;
        public BreakerBox breakerBox;
        public SilentAlarm alarm;
        public LightBlinker blinker;
        public HomeOwnerSpawner spawner;
        public AudioSource arrivalSound;
        public GameObject ownerPrefab;
        public AIGraph ground, floor1;
        /// <summary>
        /// Counts how often the scene 0 builder has run.
        /// </summary>
        public int loads;
    }

    private static GUIText Text(string name)
    {
        return new GameObject(name).AddComponent<GUIText>();
    }

    private static GameObject Box(string name, string tag, int layer, Vector3 position, Vector3 size)
    {
        BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = size;
        box.gameObject.tag = tag;
        box.gameObject.layer = layer;
        return box.gameObject;
    }

    /// <summary>Something to look at, 1 m from the thief's eyes along the given heading.</summary>
    private static GameObject Target(string name, string tag, float yaw)
    {
        // Yaw 0 gives (0, 1.82, 1), 90 gives (1, 1.82, 0) and 180 gives (0, 1.82, -1). 1.82 is the
        // thief's 1.02 plus the camera's 0.8, his eye height.
        Vector3 at = new Vector3(Mathf.Sin(yaw * Mathf.Deg2Rad), 1.82f, Mathf.Cos(yaw * Mathf.Deg2Rad));
        return Box(name, tag, Interactive, at, new Vector3(0.3f, 0.3f, 0.3f));
    }

    private static Level BuildLevel(float ownerArrival, Action<Level> build)
    {
        // These ThiefGUI settings are static, so they are set again for every level built.
        ThiefGUI.WillShowHints = true;
        ThiefGUI.InteractHints = 0;
        foreach (string tag in new[] { Tags.Item, Tags.Moveable, Tags.Door, Tags.Button, Tags.Drawer, Tags.HomeOwner, Tags.LightSwitch,
            Tags.FrontDoor, Tags.OfficeKey, Tags.OfficeDoor, Tags.CabinetDoor, Tags.TorchLight, Tags.BreakerWire }) {
            Host.DefineTag(tag);
        }
        Host.DefineLayer(Interactive, "Interactive");
        Host.DefineLayer(HouseLayer, "House");
        Level l = new Level();
        // The builder runs on every load of scene 0, so a reload creates everything afresh and the
        // Level fields point at the new objects.
        Host.RegisterScene(0, () => {
            l.loads++;
            Box("Floor", "Untagged", HouseLayer, new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));

            GameObject gui = new GameObject("HUD");
            l.gui = gui.AddComponent<ThiefGUI>();
            l.action = Text("Action"); l.paused = Text("Paused"); l.failed = Text("Failed"); l.retry = Text("Retry");
            l.loot = Text("Loot"); l.time = Text("Time"); l.moveHint = Text("MoveHint"); l.torchHint = Text("TorchHint");
            l.checklistHint = Text("ChecklistHint"); l.interactHint = Text("InteractHint");
            GUIText escaped = Text("Escaped");
            GUITextSequencer results = Add<GUITextSequencer>(new GameObject("Results"), "_sequence", new[] {
                new GUITextSequencer.Entry { text = escaped }, new GUITextSequencer.Entry { delay = 1f, text = l.loot },
                new GUITextSequencer.Entry { delay = 1f, text = l.time } });
            Host.SetField(l.gui, "_actionText", l.action); Host.SetField(l.gui, "_pausedText", l.paused);
            Host.SetField(l.gui, "_failedText", l.failed); Host.SetField(l.gui, "_failedMessage", Text("FailedMessage"));
            Host.SetField(l.gui, "_retryText", l.retry); Host.SetField(l.gui, "_lootResultText", l.loot);
            Host.SetField(l.gui, "_escapeTimeText", l.time); Host.SetField(l.gui, "_escapeSequence", results);
            Host.SetField(l.gui, "_moveHint", l.moveHint); Host.SetField(l.gui, "_runHint", Text("RunHint"));
            Host.SetField(l.gui, "_torchHint", l.torchHint); Host.SetField(l.gui, "_checklistHint", l.checklistHint);
            Host.SetField(l.gui, "_interactHint", l.interactHint); Host.SetField(l.gui, "_showHintDelay", 2f);

            GameObject go = new GameObject("Thief");
            go.tag = Tags.Player;
            go.transform.position = new Vector3(0f, 1.02f, 0f);
            go.AddComponent<CharacterController>();
            Camera camera = Child(go, "Camera").AddComponent<Camera>();
            camera.transform.localPosition = new Vector3(0f, 0.8f, 0f);
            GameObject torch = Child(camera.gameObject, "Torch");
            torch.AddComponent<Light>();
            l.torch = torch.AddComponent<Torch>();
            // The torch starts disabled, and the thief's E key turns it on.
            l.torch.enabled = false;
            GameObject lookAt = Child(camera.gameObject, "LookAt");
            lookAt.transform.localPosition = new Vector3(0f, 0f, 0.5f);
            GameObject pocket = Child(go, "Pocket");
            pocket.transform.localPosition = new Vector3(0.3f, 0.5f, 0f);
            GameObject checklist = Host.CreatePrefab("Checklist");
            Add<ThiefChecklist>(checklist, "_strikePrefabs", new[] { Host.CreatePrefab("Strike") }, "_targetItems", new[] {
                new ThiefChecklist.TargetItem { textMesh = Child(checklist, "Vase").AddComponent<TextMesh>(), itemIdentity = Stealable.Identity.Vase },
                new ThiefChecklist.TargetItem { textMesh = Child(checklist, "TV").AddComponent<TextMesh>(), itemIdentity = Stealable.Identity.TV } });
            l.health = Add<Health>(go, "_points", 3f);
            l.blood = new GameObject("Blood").AddComponent<ScreenFader>();
            // Picks reach 2 m while Target places objects 1 m away; because the mask includes the
            // house layer, walls are hit but give no action.
            l.thief = Add<ThiefController>(go,
                "_interaction", new ThiefController.Interaction { pickMask = (1 << Interactive) | (1 << HouseLayer), pickDistance = 2f, torch = l.torch },
                "_checklist", new ThiefController.Checklist { checklistPrefab = checklist, lookAtPoint = lookAt.transform, pocketPoint = pocket.transform },
                "_death", new ThiefController.Death { modelRenderer = Child(go, "Model").AddComponent<Renderer>(), headJoint = Child(go, "Head").transform,
                    bloodEffect = l.blood, hitSound = go.AddComponent<AudioSource>() });
            go.AddComponent<ThiefInput>();

            GameObject house = new GameObject("House");
            l.breakerBox = new GameObject("BreakerBox").AddComponent<BreakerBox>();
            Light alarmLight = new GameObject("AlarmLight").AddComponent<Light>();
            l.blinker = Add<LightBlinker>(new GameObject("Blinker"), "_lights", new[] { alarmLight });
            AudioSource siren = house.AddComponent<AudioSource>();
            siren.clip = Host.CreateClip("Siren", 5f);
            l.alarm = Add<SilentAlarm>(new GameObject("Alarm"), "_blinker", l.blinker, "_activatedSound", siren);
            l.ownerPrefab = OwnerPrefab();
            l.ground = new GameObject("GroundFloor").AddComponent<AIGraph>();
            l.floor1 = new GameObject("Floor1").AddComponent<AIGraph>();
            l.floor1.transform.position = new Vector3(0f, 3f, 0f);
            l.arrivalSound = new GameObject("Car").AddComponent<AudioSource>();
            l.arrivalSound.clip = Host.CreateClip("Car", 2f);
            AudioSequencer arrival = Add<AudioSequencer>(new GameObject("Arrival"), "_audioSequence",
                new[] { new AudioSequencer.Player { audioSource = l.arrivalSound } });
            // The spawner takes the owner prefab, the arrival sequence and the ground graph, and
            // stands at (0, 1.02, 8), where Spawn and the arrival test expect the owner.
            l.spawner = Add<HomeOwnerSpawner>(new GameObject("Spawner"), "_ownerPrefab", l.ownerPrefab, "_arrivalSequence", arrival,
                "_roomGraph", l.ground);
            l.spawner.transform.position = new Vector3(0f, 1.02f, 8f);
            l.house = Add<House>(house, "_ownerArrivalTimer", ownerArrival, "_breakerBox", l.breakerBox, "_silentAlarm", l.alarm,
                "_ownerSpawner", l.spawner, "_playOnStart", true, "_groundFloorGraph", l.ground, "_floor1Graph", l.floor1);
            new GameObject("Clock").AddComponent<Clock>();
            build(l);
        });
        // Loads scene 0 and steps one frame, so the level's components have started before the
        // test uses them.
        Host.LoadScene(0);
        Host.Step();
        return l;
    }

    /// <summary>The owner as his prefab holds him: graph movement, a detector with eyes 0.8 m above
    /// his centre, an animator, and a punch of 1 point reaching 2 m every second.</summary>
    private static GameObject OwnerPrefab()
    {
        GameObject o = Host.CreatePrefab("Owner");
        o.tag = Tags.HomeOwner;
        o.AddComponent<CharacterController>();
        Add<AIGraphMovement>(o, "_stoppingDistance", 0.5f, "_transitionDistance", 0.5f);
        // The test mask is the Default layer plus the house layer, so house walls block his view.
        AIDetector detector = Add<AIDetector>(o, "_testMask", (LayerMask)(1 | (1 << HouseLayer)),
            "_nearTest", new AIDetector.NearTest { radius = 2f },
            "_scopeTest", new AIDetector.ScopeTest { enabled = true, eyeLevel = 0.8f, distance = 12f, forwardAngle = 120f });
        Animator animator = Child(o, "Model").AddComponent<Animator>();
        // An interaction lasts 1 s and an attack 0.5 s.
        Host.AddAnimatorState(animator, "Interact", "IsInteracting", 1f);
        Host.AddAnimatorState(animator, "Attack", "IsAttacking", 0.5f);
        GameObject fist = Child(o, "Fist");
        fist.transform.localPosition = new Vector3(0f, 0.8f, 0f);
        PunchStrike punch = Add<PunchStrike>(fist, "_hitMethod", PunchStrike.HitMethod.All, "_distance", 2f, "_length", 1f,
            "_layerMask", (LayerMask)1, "_damage", 1f);
        MeleeController melee = Add<MeleeController>(o, "_strike", punch);
        Add<HomeOwner>(o, "_detector", detector, "_attacking", new HomeOwner.Attack.Data { attackRadius = 1.5f, melee = melee });
        return o;
    }

    /// <summary>Waypoints on a graph, each joined to the next.</summary>
    private static void Nodes(AIGraph graph, params Vector3[] points)
    {
        // n points give n - 1 links, each joining a point to the next, and the array replaces the
        // graph's connections; at least one point is needed.
        AIGraph.Connection[] links = new AIGraph.Connection[points.Length - 1];
        AINode last = null;
        for (int i = 0; i < points.Length; i++) {
            GameObject n = Child(graph.gameObject, graph.name + i);
            n.transform.position = points[i];
            AINode node = n.AddComponent<AIWaypoint>();
            if (last) {
                links[i - 1] = new AIGraph.Connection { node1 = last, node2 = node };
            }
            last = node;
        }
        Host.SetField(graph, "_connections", links);
    }

    private static HomeOwner Owner()
    {
        GameObject o = GameObject.FindWithTag(Tags.HomeOwner);
        // FindWithTag returns null when no owner exists, and Unity's bool test covers that case.
        return o ? o.GetComponent<HomeOwner>() : null;
    }

    /// <summary>Turns the thief to a heading and lets the HUD take it in.</summary>
    private static void Look(Level l, float yaw)
    {
        l.thief.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        // The 0.05 s run lets the HUD update its action text for the new heading.
        Host.Run(0.05f);
    }

    private static string ActionAt(Level l, float yaw)
    {
        Look(l, yaw);
        // null means the action text is hidden.
        return l.action.enabled ? l.action.text : null;
    }

    private static GameObject Item(string name, string tag, float yaw, Stealable.Identity identity, float value)
    {
        GameObject item = Target(name, tag, yaw);
        // Without gravity the item floats at its target and stays in the thief's line of sight.
        item.AddComponent<Rigidbody>().useGravity = false;
        Add<Stealable>(item, "_identity", identity, "_monataryValue", value);
        return item;
    }

    private static Door DoorAt(string name, string tag, float yaw, bool locked)
    {
        GameObject panel = Target(name + "Panel", tag, yaw);
        Door door = Add<Door>(new GameObject(name), "_isLocked", locked);
        door.transform.position = panel.transform.position;
        panel.transform.parent = door.transform;
        return door;
    }

    private static LightSwitch SwitchAt(string name, float yaw, Transform parent, out Light light)
    {
        GameObject go = Target(name, Tags.LightSwitch, yaw);
        // A null parent leaves the switch at the scene root, outside the House.
        go.transform.parent = parent;
        light = new GameObject(name + "Light").AddComponent<Light>();
        return Add<LightSwitch>(go, "_lights", new[] { light });
    }

    private static void WireAt(Level l, BreakerBox.Wire wire, float yaw)
    {
        // The wire object is named after the enum value, such as RedWire.
        Add<BreakerWire>(Target(wire + "Wire", Tags.BreakerWire, yaw), "_breakerBox", l.breakerBox, "_wire", wire);
    }

    /// <summary>Looks at a heading and presses Space there.</summary>
    private static void Use(Level l, float yaw)
    {
        Look(l, yaw);
        Press(KeyCode.Space);
    }
    #endregion

    #region The thief's hands
    /// <summary>
    /// Headings are: Vase 0, Radio 30, crate 60, button 90 and front door 120. The wall at (1,
    /// 1.82, -1) lies at heading 135 and 1.41 m away, inside the 2 m pick, but gives no action, and
    /// nothing lies at 270. The Radio is not on the checklist, so it is offered as Pick Up like the
    /// crate rather than Take; carried and dropped, it adds nothing to the 200 stolen.
    /// </summary>
    [Fact]
    public void ActionTextNamesWhatTheThiefLooksAtAndHeTakesCarriesAndDrops()
    {
        Level l = BuildLevel(1000f, lv => {
            Item("Vase", Tags.Item, 0f, Stealable.Identity.Vase, 200f);
            Item("Radio", Tags.Item, 30f, Stealable.Identity.Radio, 20f);
            Target("Crate", Tags.Moveable, 60f).AddComponent<Rigidbody>().useGravity = false;
            Add<SafeButton>(Target("Button5", Tags.Button, 90f), "_button", SafeButton.Button.Button_5);
            Target("FrontDoor", Tags.FrontDoor, 120f);
            // A wall in the House layer is seen but is not interactive.
            Box("Wall", "Untagged", HouseLayer, new Vector3(1f, 1.82f, -1f), new Vector3(0.3f, 0.3f, 0.3f));
        });

        Assert.Equal("Take 'Vase'", ActionAt(l, 0f));
        Assert.Equal("Pick Up", ActionAt(l, 30f));
        Assert.Equal("Pick Up", ActionAt(l, 60f));
        Assert.Equal("Press '5'", ActionAt(l, 90f));
        Assert.Equal("Keep Searching!", ActionAt(l, 120f));
        Assert.Null(ActionAt(l, 135f));
        Assert.Null(ActionAt(l, 270f));

        Use(l, 0f);
        Host.Run(1f);
        Assert.Equal(200f, l.thief.totalStolenCost);
        Assert.Equal(1, l.thief.checklist.itemsRemaining);

        Use(l, 30f);
        Assert.True(l.thief.isHolding);
        Assert.Equal("Radio", l.thief.holdingObject.name);
        Assert.Null(ActionAt(l, 30f));
        Press(KeyCode.Space);
        Host.Run(0.1f);
        Assert.False(l.thief.isHolding);
        Assert.Equal(200f, l.thief.totalStolenCost);

        Use(l, 60f);
        Assert.Equal("Crate", l.thief.holdingObject.name);
    }

    /// <summary>
    /// Facing away from the crate at 180, the move hint appears after the 2 s hint delay. W uses
    /// that hint and brings up the torch and checklist hints, and E toggles the torch both ways.
    /// Holding Q for 1.5 s shows the checklist 0.5 m ahead of the camera at the LookAt point. With
    /// both the torch and the checklist used, their hints are gone. Facing the crate brings the
    /// interact hint, and using it clears the hint and counts one in ThiefGUI.InteractHints.
    /// </summary>
    [Fact]
    public void HintsComeAfterTheirDelayAndGoOnceUsedQShowsTheChecklistAndETogglesTheTorch()
    {
        Level l = BuildLevel(1000f, lv => Target("Crate", Tags.Moveable, 0f).AddComponent<Rigidbody>().useGravity = false);
        GameObject checklist = l.thief.checklist.gameObject;
        Look(l, 180f);
        Host.Run(1f);
        Assert.False(l.moveHint.enabled);
        Host.Run(1.5f);
        Assert.True(l.moveHint.enabled);
        Assert.False(l.torchHint.enabled);

        Press(KeyCode.W);
        Host.Run(1f);
        Assert.False(l.moveHint.enabled);
        Assert.True(l.torchHint.enabled);
        Assert.True(l.checklistHint.enabled);

        Assert.False(l.thief.isTorchOn);
        Press(KeyCode.E);
        Assert.True(l.thief.isTorchOn);
        Press(KeyCode.E);
        Assert.False(l.thief.isTorchOn);

        Assert.False(checklist.activeSelf);
        Host.SetKey(KeyCode.Q, true);
        Host.Run(1.5f);
        Assert.True(checklist.activeSelf);
        Assert.True(Vector3.Distance(checklist.transform.position, l.thief.attachedCamera.transform.TransformPoint(new Vector3(0f, 0f, 0.5f))) < 0.05f);
        Host.SetKey(KeyCode.Q, false);
        Host.Run(1.5f);
        Assert.False(checklist.activeSelf);
        Assert.False(l.torchHint.enabled);
        Assert.False(l.checklistHint.enabled);

        Look(l, 0f);
        Host.Run(1f);
        Assert.True(l.interactHint.enabled);
        Press(KeyCode.Space);
        Host.Run(1f);
        Assert.False(l.interactHint.enabled);
        Assert.Equal(1, ThiefGUI.InteractHints);
    }

    /// <summary>
    /// The rows start as the item names. Striking Vase adds one strike child to its row and leaves
    /// 1 item remaining. A second strike of Vase, and a strike of Radio, which is not on the list,
    /// both return false and change nothing.
    /// </summary>
    [Fact]
    public void ChecklistStrikesAnItemOutOnceSoADuplicateIsNotCountedAgain()
    {
        ThiefChecklist list = null;
        TextMesh vase = null;
        Scene(() => {
            vase = new GameObject("VaseRow").AddComponent<TextMesh>();
            list = Add<ThiefChecklist>(new GameObject("Checklist"), "_strikePrefabs", new[] { Host.CreatePrefab("Strike") },
                "_targetItems", new[] {
                    new ThiefChecklist.TargetItem { textMesh = vase, itemIdentity = Stealable.Identity.Vase },
                    new ThiefChecklist.TargetItem { textMesh = new GameObject("TVRow").AddComponent<TextMesh>(), itemIdentity = Stealable.Identity.TV } });
        });
        Assert.Equal(2, list.itemsRemaining);
        Assert.Equal("Vase", vase.text);

        Assert.True(list.DoStrikeOut(Stealable.Identity.Vase));
        Assert.Equal(1, vase.transform.childCount);
        Assert.False(list.CanTake(Stealable.Identity.Vase));
        Assert.False(list.DoStrikeOut(Stealable.Identity.Vase));
        Assert.False(list.DoStrikeOut(Stealable.Identity.Radio));
        Assert.Equal(1, list.itemsRemaining);
    }
    #endregion
}
