using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The house level's jobs (issue 7): doors and drawers, lights and the breaker box, the safe, the
/// owner's arrival, the owner, the game's flow, the intro and the thief's hands.
/// </summary>
public class HouseTests
{
    public HouseTests() { Host.Reset(); }

    /// <summary>Builds a scene as a level load does: Awake runs once the builder returns.</summary>
    private static void Scene(Action build)
    {
        Host.RegisterScene(0, build);
        Host.LoadScene(0);
    }

    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) {
            Host.SetField(c, (string)fields[i], fields[i + 1]);
        }
        return c;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    private static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }

    #region Doors and drawers
    [Fact]
    public void DoorSwingsOpenAndShutAndDrawerSlidesOutAndBack()
    {
        Door door = null;
        SlideDrawer drawer = null;
        Scene(() => {
            door = Add<Door>(new GameObject("Door"), "_openAngle", 90f);
            drawer = Add<SlideDrawer>(new GameObject("Drawer"), "_slideDistance", 0.5f);
        });

        door.DoToggle();
        drawer.DoToggle();
        Host.Run(2f);
        Assert.True(door.isOpen);
        Assert.Equal(90f, door.transform.localEulerAngles.y, 1);
        Assert.True(drawer.isOpen);
        Assert.Equal(0.5f, drawer.transform.localPosition.z, 1);

        door.DoToggle();
        drawer.DoToggle();
        Host.Run(2f);
        Assert.False(door.isOpen);
        Assert.Equal(0f, door.transform.localEulerAngles.y, 1);
        Assert.False(drawer.isOpen);
        Assert.Equal(0f, drawer.transform.localPosition.z, 1);
    }

    [Fact]
    public void LockedDoorStaysShutUntilUnlockedAndACloseMidSwingTakesOver()
    {
        Door door = null;
        Scene(() => door = Add<Door>(new GameObject("Door"), "_isLocked", true, "_speed", 90f));

        door.DoOpen();
        door.DoToggle();
        Host.Run(1f);
        Assert.False(door.isOpen);
        Assert.Equal(0f, door.transform.localEulerAngles.y, 1);

        door.DoUnlock();
        door.DoOpen();
        Host.Run(0.5f);
        door.DoClose();
        Host.Run(1f);
        Assert.False(door.isLocked);
        Assert.False(door.isOpen);
        Assert.Equal(0f, door.transform.localEulerAngles.y, 1);
    }
    #endregion

    #region The safe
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

        Enter(s, SafeButton.Button.Button_2, SafeButton.Button.Button_5, SafeButton.Button.Button_6);
        Assert.Equal("256*", s.display.text);
        Enter(s, SafeButton.Button.Button_9, SafeButton.Button.OK);

        Assert.Equal("OPEN", s.display.text);
        Assert.False(s.door.isLocked);
        s.door.DoToggle();
        Assert.True(s.door.isOpen);
        Assert.False(s.alarm.isActivated);
    }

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

    #region The thief's hands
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
