using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part of the game, and no more: registers the two scenes, loads the intro, feeds input
/// from a script, runs frames and prints what would be on screen (each GUIText and TextMesh when its
/// text or visibility changes) and the Debug.Log lines, each with the game time.
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;

    private static TextWriter _out;
    private static int _logsShown;
    private static string _lastLog;
    private static int _repeats;
    private static float _lastLogTime;
    private static bool _loaded;
    private static readonly Dictionary<Component, string> _shown = new Dictionary<Component, string>();
    private static readonly Dictionary<Component, string> _names = new Dictionary<Component, string>();
    private static readonly List<Component> _seen = new List<Component>();

    public static int Main(string[] args)
    {
        TextWriter console = Console.Out;
        // Debug.Log also writes to the console; the lines are printed here instead, with the time.
        Console.SetOut(TextWriter.Null);
        try {
            TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            return Play(script, console) ? 0 : 1;
        } finally {
            Console.SetOut(console);
        }
    }

    /// <summary>
    /// Plays the script from the intro on, printing to output; false when a line can't be read.
    /// </summary>
    public static bool Play(TextReader script, TextWriter output)
    {
        _out = output;
        Host.Reset();
        HouseScene.DefineLayersAndTags();
        Host.RegisterScene(0, () => { _loaded = true; IntroScene.Build(); });
        Host.RegisterScene(1, () => { _loaded = true; HouseScene.Build(); });
        _shown.Clear();
        _names.Clear();
        _seen.Clear();
        _logsShown = 0;
        _lastLog = null;
        _repeats = 0;
        _loaded = false;

        Host.LoadScene(0);
        Show();

        string line;
        int number = 0;
        while ((line = script.ReadLine()) != null) {
            number++;
            int hash = line.IndexOf('#');
            string[] words = (hash >= 0 ? line.Substring(0, hash) : line)
                .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                continue;
            }
            try {
                Do(words);
            } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
                _out.WriteLine("script line {0}: {1} ({2})", number, line.Trim(), e.Message);
                return false;
            }
        }
        Print(null, null);
        return true;
    }

    /// <summary>
    /// One script line: wait, hold, tap, down, up, mouse, click, seed or where.
    /// </summary>
    private static void Do(string[] w)
    {
        switch (w[0].ToLowerInvariant()) {
            case "wait":
                Run(Number(w[1]));
                break;
            case "hold":
                Host.SetKey(Key(w[1]), true);
                Run(Number(w[2]));
                Host.SetKey(Key(w[1]), false);
                break;
            case "tap":
                Host.SetKey(Key(w[1]), true);
                Frame();
                Host.SetKey(Key(w[1]), false);
                Frame();
                break;
            case "down":
                Host.SetKey(Key(w[1]), true);
                break;
            case "up":
                Host.SetKey(Key(w[1]), false);
                break;
            case "mouse": {
                float dx = Number(w[1]), dy = Number(w[2]);
                int frames = w.Length > 3 ? Math.Max(1, (int)Math.Round(Number(w[3]) / FrameTime)) : 1;
                for (int i = 0; i < frames; i++) {
                    Host.MoveMouse(dx / frames, dy / frames);
                    Frame();
                }
                break;
            }
            case "click": {
                int button = w.Length > 1 ? int.Parse(w[1], CultureInfo.InvariantCulture) : 0;
                Host.SetMouseButton(button, true);
                Frame();
                Host.SetMouseButton(button, false);
                Frame();
                break;
            }
            case "seed":
                Host.Seed(int.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "where": {
                GameObject player = GameObject.FindWithTag("Player");
                if (player) {
                    Transform t = player.transform;
                    Print("where", string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}) facing {3:F0}",
                        t.position.x, t.position.y, t.position.z, t.eulerAngles.y));
                }
                break;
            }
            default:
                throw new FormatException("unknown command");
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static KeyCode Key(string word)
    {
        KeyCode key;
        if (!Enum.TryParse(word, true, out key)) {
            throw new FormatException("unknown key " + word);
        }
        return key;
    }

    private static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) {
            Frame();
        }
    }

    private static void Frame()
    {
        Host.Step(FrameTime);
        Show();
    }

    /// <summary>
    /// Prints the new log lines, a scene change, and each text that appeared, changed or went away,
    /// in the order they were first seen. Texts on inactive objects are found once they are active.
    /// </summary>
    private static void Show()
    {
        for (; _logsShown < Host.Logs.Count; _logsShown++) {
            Print("log", Host.Logs[_logsShown]);
        }
        // A scene loaded at the end of this frame is first drawn after its Start, next frame:
        // only the old scene's texts go now.
        bool loaded = _loaded;
        if (loaded) {
            _loaded = false;
            Print("scene", Application.loadedLevel.ToString(CultureInfo.InvariantCulture));
        } else {
            foreach (System.Type type in new[] { typeof(GUIText), typeof(TextMesh) }) {
                foreach (Component c in UnityEngine.Object.FindObjectsOfType(type)) {
                    if (!_seen.Contains(c)) {
                        _seen.Add(c);
                    }
                }
            }
        }
        foreach (Component c in _seen) {
            string now = loaded ? null : Seen(c);
            string before;
            _shown.TryGetValue(c, out before);
            if (now == before) {
                continue;
            }
            if (now == null) {
                _shown.Remove(c);
            } else {
                _shown[c] = now;
                _names[c] = c.name;
            }
            Print(c is GUIText ? "GUIText" : "TextMesh", _names[c] + ": " + (now ?? "(hidden)"));
        }
        _seen.RemoveAll(c => !c);
    }

    /// <summary>
    /// The quoted text while on screen, else null.
    /// </summary>
    private static string Seen(Component c)
    {
        if (!c || !c.gameObject.activeInHierarchy) {
            return null;
        }
        GUIText gt = c as GUIText;
        if (gt) {
            return gt.enabled ? "\"" + gt.text + "\"" : null;
        }
        return "\"" + ((TextMesh)c).text + "\"";
    }

    /// <summary>
    /// A log line said again at once, as a state's update may say every frame, is counted and
    /// told once, before the next line (or at the end when kind is null).
    /// </summary>
    private static void Print(string kind, string what)
    {
        if (kind == "log" && what == _lastLog && Time.time - _lastLogTime < 0.1f) {
            // Said again within a few frames: counted, not printed.
            _repeats++;
            _lastLogTime = Time.time;
            return;
        }
        if (_repeats > 0) {
            _out.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,8:F2}  {1,-8} (the line above {2} more times, until {3:F2})",
                _lastLogTime, "log", _repeats, _lastLogTime));
            _repeats = 0;
        }
        _lastLog = kind == "log" ? what : null;
        _lastLogTime = Time.time;
        if (kind == null) {
            return;
        }
        _out.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,8:F2}  {1,-8} {2}", Time.time, kind, what));
    }
}
