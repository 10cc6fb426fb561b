/*
 * Each test builds a scene through Scene, so component Awake runs before any call, then advances
 * game time with Host.Run and checks AudioSource.isPlaying on the sources involved. Clip lengths
 * are picked against those time steps, so a check lands just before or just after a clip, delay or
 * repeat ends. Sources that the code under test creates at run time are not held by reference;
 * Playing finds them by scanning the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>
/// Sound: the audio table and its players, variations, the repeater, the trigger
/// zone and the contact emitter, heard through their AudioSources in game time.
/// </summary>
public class SoundTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so this reset runs before each one.
    /// </summary>
    public SoundTests() { Host.Reset(); }

    /// <summary>
    /// Makes an object with a box collider of the given size at position; trigger selects a trigger
    /// zone instead of a solid body.
    /// </summary>
    private static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    private static AudioSource[] Playing()
    {
        // Scans every AudioSource in the scene and keeps those playing; this is how the temporary
        // point emitters are found and counted.
        return UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(s => s.isPlaying).ToArray();
    }

    #region Audio table and players
    [Fact]
    public void TablePlaysChildPlayerByNameOnTheTablesSource()
    {
        AudioClip shot = Host.CreateClip("shot", 0.5f);
        AudioTable table = null;
        Scene(() => {
            GameObject root = new GameObject("Sounds");
            table = Add<AudioTable>(root);
            Add<AudioVariations>(Child(root, "Shot"), "_sounds", new[] { shot });
        });

        // An unknown name is expected to play nothing and leave the table's source idle.
        table.Play("Nothing");
        Assert.False(table.audio.isPlaying);

        table.Play("Shot");
        Assert.True(table.audio.isPlaying);
        // The clip is 0.5 s long, so 0.6 s later the source has finished.
        Host.Run(0.6f);
        Assert.False(table.audio.isPlaying);

        table.PlayAtPoint("Shot", new Vector3(50f, 0f, 0f));
        // Only one source plays: the table's own clip has ended, and the single playing source
        // sits at the requested point rather than on the table.
        Assert.Equal(new Vector3(50f, 0f, 0f), Assert.Single(Playing()).transform.position);
    }

    [Fact]
    public void TableWarnsOnDuplicateNamesAndKeepsTheFirst()
    {
        AudioClip first = Host.CreateClip("first", 1f), second = Host.CreateClip("second", 3f);
        AudioTable table = null;
        Scene(() => {
            GameObject root = new GameObject("Sounds");
            table = Add<AudioTable>(root);
            Add<AudioVariations>(Child(root, "Hit"), "_sounds", new[] { first });
            Add<AudioVariations>(Child(root, "Hit"), "_sounds", new[] { second });
        });

        // Two children share the name "Hit", so the second registration is the one expected to log
        // this warning.
        Assert.Contains(Host.Logs, l => l.Contains("AudioPlayer with name \"Hit\" already exists!"));
        table.PlayOneShot("Hit");
        // The first clip lasts 1 s and the second 3 s, so silence after 1.5 s shows that the first
        // "Hit" player was kept.
        Host.Run(1.5f);
        Assert.False(table.audio.isPlaying);
    }

    [Fact]
    public void VariationsPickAmongClipsAndReportTheirLength()
    {
        // With the seed fixed, the twelve picks below must each return one of the three clip
        // lengths and include at least two different lengths.
        Host.Seed(3);
        AudioClip[] clips = { Host.CreateClip("a", 1f), Host.CreateClip("b", 2f), Host.CreateClip("c", 3f) };
        AudioVariations variations = null;
        Scene(() => {
            GameObject go = new GameObject("Gun");
            go.AddComponent<AudioSource>().playOnAwake = false;
            variations = Add<AudioVariations>(go, "_sounds", clips, "_varyVolume", true);
        });

        // PlayOneShot returns the length of the clip it chose.
        float[] lengths = Enumerable.Range(0, 12).Select(i => variations.PlayOneShot()).ToArray();
        Assert.All(lengths, l => Assert.Contains(l, new[] { 1f, 2f, 3f }));
        Assert.True(lengths.Distinct().Count() > 1);
        Assert.True(variations.audio.isPlaying);
    }

    [Fact]
    public void VariationsOnInactiveObjectEmitAtPointOnlyWhenForced()
    {
        AudioClip clip = Host.CreateClip("creak", 1f);
        AudioVariations quiet = null, forced = null, empty = null;
        Scene(() => {
            quiet = Add<AudioVariations>(new GameObject("Quiet"), "_sounds", new[] { clip });
            forced = Add<AudioVariations>(new GameObject("Forced"), "_sounds", new[] { clip }, "_forceEmit", true);
            empty = Add<AudioVariations>(new GameObject("Empty"));
        });
        // Deactivated after Scene returns, so both components have already run Awake.
        quiet.gameObject.SetActive(false);
        forced.gameObject.SetActive(false);

        // With no clips the reported length is 0; quiet still reports its 1 s clip but nothing
        // plays, because its object is inactive and it is not forced.
        Assert.Equal(0f, empty.PlayOneShot());
        Assert.Equal(1f, quiet.PlayOneShot());
        Assert.Empty(Playing());

        forced.transform.position = new Vector3(2f, 0f, 1f);
        Assert.Equal(1f, forced.PlayOneShot());
        // The forced player on an inactive object creates exactly one emitter, named after the
        // object and placed at its position.
        AudioSource emitter = Assert.Single(Playing());
        Assert.Equal("Forced", emitter.name);
        Assert.Equal(new Vector3(2f, 0f, 1f), emitter.transform.position);

        // The temporary emitter lives half a second past the clip.
        Host.Run(1.4f);
        // Run 1.4 s stays before the 1 s clip plus its half second, so the emitter still exists;
        // the further 0.2 s passes the 1.5 s mark, and the destroyed object then tests false.
        Assert.True(emitter.gameObject);
        Host.Run(0.2f);
        Assert.False(emitter.gameObject);
    }
    #endregion

    #region Sequencer
    [Fact]
    public void SequencerPausedInADelayResumesOnce()
    {
        AudioSource car = null, keys = null;
        AudioSequencer sequencer = null;
        Scene(() => {
            car = new GameObject("Car").AddComponent<AudioSource>();
            keys = new GameObject("Keys").AddComponent<AudioSource>();
            car.clip = Host.CreateClip("car", 0.5f);
            keys.clip = Host.CreateClip("keys", 0.5f);
            car.playOnAwake = keys.playOnAwake = false;
            sequencer = Add<AudioSequencer>(new GameObject("Arrival"), "_audioSequence", new[] {
                new AudioSequencer.Player { audioSource = car, delay = 1f }, new AudioSequencer.Player { audioSource = keys } });
        });

        // A pause while stopped holds nothing: Play starts at the first entry.
        sequencer.Pause();
        // The car entry has a 1 s delay but is expected to sound at once, so the delay follows its
        // entry.
        sequencer.Play();
        Assert.True(car.isPlaying);

        // Paused and played again in the car's delay, the keys come once, a second after the resume.
        Host.Run(0.8f);
        sequencer.Pause();
        sequencer.Play();
        Host.Run(0.9f);
        // 0.9 s after the resume the keys are silent and 1.1 s after they play, so the full 1 s
        // delay is counted again from the resume and not the 0.2 s left at the pause.
        Assert.False(keys.isPlaying);
        Host.Run(0.2f);
        Assert.True(keys.isPlaying);
        // The sequencer still reports playing while its last entry sounds.
        Assert.True(sequencer.isPlaying);
    }
    #endregion

    #region Repeater
    [Fact]
    public void RepeaterPlaysEveryTimingSecondsAfterStart()
    {
        AudioClip engine = Host.CreateClip("engine", 0.5f);
        SoundRepeater repeater = null;
        Scene(() => {
            GameObject go = new GameObject("Engine");
            go.AddComponent<AudioSource>().playOnAwake = false;
            repeater = Add<SoundRepeater>(go, "_Sound", engine, "_Timing", 2f);
        });

        // Timing is 2 s: silent at 1.9 s, playing at 2.1 s, stopped at 2.7 s once the 0.5 s clip
        // has ended, and playing again at 4.1 s after the second 2 s interval.
        Host.Run(1.9f);
        Assert.False(repeater.audio.isPlaying);
        Host.Run(0.2f);
        Assert.True(repeater.audio.isPlaying);
        Host.Run(0.6f);
        Assert.False(repeater.audio.isPlaying);
        Host.Run(1.4f);
        Assert.True(repeater.audio.isPlaying);
    }
    #endregion

    #region Trigger zone
    /// <summary>
    /// A 2-unit trigger box at the origin with its own idle source; extra name, value pairs are
    /// appended after the "_sound" pair for Add.
    /// </summary>
    private static SoundTrigger Zone(AudioClip clip, params object[] fields)
    {
        GameObject zone = Box("Zone", Vector3.zero, new Vector3(2f, 2f, 2f), true);
        zone.AddComponent<AudioSource>().playOnAwake = false;
        return Add<SoundTrigger>(zone, new object[] { "_sound", clip }.Concat(fields).ToArray());
    }

    [Fact]
    public void TriggerPlaysOnEntryUpToItsCountThenDisables()
    {
        AudioClip chime = Host.CreateClip("chime", 0.5f);
        SoundTrigger trigger = null;
        GameObject walker = null;
        Scene(() => {
            trigger = Zone(chime, "_emitCount", 2);
            walker = Box("Walker", new Vector3(5f, 0f, 0f), Vector3.one, false);
        });

        // Each visit moves the walker from x = 5 into the zone; 0.04 s lets physics report the
        // entry, and 0.34 s is still inside the 0.5 s chime. Only the first two visits play
        // because _emitCount is 2, and the 0.5 s outside ends the clip and registers the exit.
        for (int visit = 1; visit <= 3; visit++) {
            walker.transform.position = Vector3.zero;
            Host.Run(0.04f);
            Assert.Equal(visit <= 2, trigger.audio.isPlaying);
            Host.Run(0.3f);
            Assert.Equal(visit <= 2, trigger.audio.isPlaying);
            walker.transform.position = new Vector3(5f, 0f, 0f);
            Host.Run(0.5f);
        }
        // Once its count is used up, the trigger disables itself.
        Assert.False(trigger.enabled);
    }

    [Fact]
    public void TriggerAlwaysEmittingPlaysOnTheContactObjectsOwnSource()
    {
        AudioClip step = Host.CreateClip("step", 0.2f);
        SoundTrigger trigger = null;
        GameObject walker = null, stone = null;
        Scene(() => {
            trigger = Zone(step, "_alwaysEmit", true, "_emitFromContactObject", true);
            walker = Box("Walker", new Vector3(5f, 0f, 0f), Vector3.one, false);
            walker.AddComponent<AudioSource>().playOnAwake = false;
            stone = Box("Stone", new Vector3(-5f, 0f, 0f), Vector3.one, false);
        });

        for (int visit = 0; visit < 3; visit++) {
            walker.transform.position = Vector3.zero;
            Host.Run(0.04f);
            // The walker has its own source, so the chime plays there and the zone's source stays
            // idle.
            Assert.True(walker.audio.isPlaying);
            Assert.False(trigger.audio.isPlaying);
            walker.transform.position = new Vector3(5f, 0f, 0f);
            // 0.3 s outside outlasts the 0.2 s step clip.
            Host.Run(0.3f);
            Assert.False(walker.audio.isPlaying);
        }
        // With _alwaysEmit, three entries never exhaust a count, so the trigger stays enabled.
        Assert.True(trigger.enabled);

        // Without a source of its own, the contact object is heard from the zone.
        stone.transform.position = Vector3.zero;
        Host.Run(0.04f);
        Assert.True(trigger.audio.isPlaying);
    }
    #endregion

    #region Contact emitter
    /// <summary>
    /// A rigidbody crate 2 units up with its own idle source; it always gets an emit count of 1,
    /// and limit decides whether that count is applied.
    /// </summary>
    private static ContactAudioEmitter Crate(AudioClip clip, bool limit)
    {
        GameObject crate = Box("Crate", new Vector3(0f, 2f, 0f), Vector3.one, false);
        crate.AddComponent<Rigidbody>();
        AudioSource source = crate.AddComponent<AudioSource>();
        source.clip = clip;
        source.playOnAwake = false;
        return Add<ContactAudioEmitter>(crate, "_limit", limit, "_emitCount", 1);
    }

    [Fact]
    public void ContactEmitterPlaysOnEachLandingUpToItsCountWhenLimited()
    {
        AudioClip thud = Host.CreateClip("thud", 1f);
        ContactAudioEmitter limited = null, free = null;
        Scene(() => {
            // The floor is centred at y = -0.5 and is 1 unit tall, so its top is at 0 and a
            // resting crate's centre sits at y = 0.5.
            Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f), false);
            limited = Crate(thud, true);
            free = Crate(thud, false);
            free.transform.position = new Vector3(5f, 2f, 0f);
        });

        for (int drop = 1; drop <= 2; drop++) {
            // One second is enough for each crate to fall and land; the y check, to two decimals,
            // confirms the limited crate rests on the floor.
            Host.Run(1f);
            Assert.Equal(0.5f, limited.transform.position.y, 2);
            Assert.True(free.audio.isPlaying);
            // The free crate sounds on every landing and the limited one only on the first,
            // because its count of 1 is used up.
            Assert.Equal(drop == 1, limited.audio.isPlaying);
            Host.Run(1f);
            Assert.False(free.audio.isPlaying);
            // After the 1 s clip has ended, both crates are lifted back to y = 2 for the next
            // drop.
            limited.transform.position = new Vector3(0f, 2f, 0f);
            free.transform.position = new Vector3(5f, 2f, 0f);
        }
    }
    #endregion
}
