using UnityEngine;

/// <summary>
/// Scene 0, the intro: an IntroController with its start sequencer, which shows its GUITexts in
/// turn, and its exit sequencer, which shows a text and plays a sound. Space, once the start
/// sequence has played, plays the exit and loads level 1.
/// </summary>
internal static class IntroScene
{
    public static void Build()
    {
        GameObject intro = new GameObject("Intro");
        GUITextSequencer start = Sequence("StartSequence", intro.transform,
            Scene.Text("Title", "BREAK-IN", intro.transform), 0.5f,
            Scene.Text("Brief", "Take what is on your list, crack the safe and get out before the owner is home.", intro.transform), 1.0f,
            Scene.Text("PressSpace", "Press 'Space' to start", intro.transform), 1.0f);
        // The exit shows its text, then waits for the lock to be picked.
        GUITextSequencer breakingIn = Sequence("BreakingIn", intro.transform,
            Scene.Text("Loading", "Breaking in...", intro.transform), 0f);
        GameObject lockObject = Scene.Make("LockPick", Vector3.zero, intro.transform);
        AudioSequencer.Player pick = new AudioSequencer.Player();
        pick.audioSource = Scene.Sound(lockObject, "lock-pick", 1.5f);
        AudioSequencer lockPick = Scene.Add<AudioSequencer>(lockObject, "_audioSequence", new[] { pick });
        SequenceSequencer exit = Scene.Add<SequenceSequencer>(Scene.Make("ExitSequence", Vector3.zero, intro.transform),
            "_sequences", new[] { Step(breakingIn), Step(lockPick) });

        Scene.Add<IntroController>(intro,
            "_startSequencer", start,
            "_exitSequencer", exit);
    }

    private static SequenceSequencer.Sequence Step(Sequencer sequencer)
    {
        SequenceSequencer.Sequence step = new SequenceSequencer.Sequence();
        step.sequence = sequencer;
        step.playMethod = SequenceSequencer.Sequence.PlayMethod.Delay;
        return step;
    }

    /// <summary>
    /// A GUITextSequencer of texts, each shown after its delay: text, delay, text, delay...
    /// </summary>
    private static GUITextSequencer Sequence(string name, Transform parent, params object[] textsAndDelays)
    {
        GUITextSequencer.Entry[] entries = new GUITextSequencer.Entry[textsAndDelays.Length / 2];
        for (int i = 0; i < entries.Length; i++) {
            entries[i] = new GUITextSequencer.Entry();
            entries[i].text = (GUIText)textsAndDelays[2 * i];
            entries[i].delay = (float)textsAndDelays[2 * i + 1];
        }
        return Scene.Add<GUITextSequencer>(Scene.Make(name, Vector3.zero, parent), "_sequence", entries);
    }
}
