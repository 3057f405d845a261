// The start: does the engine's part and no more. It sets the data and save folders, builds the boot scene and runs
// frames until the game quits, Ctrl-C, or the frame count given; then it tells every object that the program ends.
// Settings: --data DIR (default TELNELIN/Resources), --saves DIR (default: the engine's), --frames N,
// --server URL (default TELNELIN_SERVER or http://127.0.0.1:8080/api: the server stand-in).
// The screen is the console: a text that comes into view or changes is printed; a typed line clicks the button with
// that label (an empty line, the first button in view).
using System;
using System.Collections.Generic;
using System.Threading;
using TELNELIN;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = Environment.GetEnvironmentVariable("TELNELIN_SERVER") ?? "http://127.0.0.1:8080/api";
        int frames = int.MaxValue;
        Engine.resourcesPath = "TELNELIN/Resources";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": Engine.resourcesPath = args[i + 1]; break;
                case "--saves": Application.persistentDataPath = args[i + 1]; break;
                case "--frames": frames = int.Parse(args[i + 1]); break;
                case "--server": server = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown setting " + args[i]); return 2;
            }
        }
        bool stopped = false;
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped = true; };

        var typed = new Queue<string>();
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lock (typed) typed.Enqueue(line.Trim()); }) { IsBackground = true }.Start();

        Boot.CreateScene(server);
        bool ready = false;
        for (int frame = 0; frame < frames && !stopped && !Engine.quitRequested; frame++)
        {
            lock (typed) while (typed.Count > 0) Click(typed.Dequeue());
            Engine.RunFrame();
            Show();
            if (!ready && TELNELINGateway.instance != null && TELNELINGateway.instance.isReady)
            {
                ready = true;
                Console.WriteLine("[player] gateway ready (Idle)");
            }
            Thread.Sleep(1000 / 30);
        }
        Engine.SendToAll("OnApplicationQuit");
        return 0;
    }

    static readonly Dictionary<Text, string> s_shown = new Dictionary<Text, string>();

    static void Show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            string now = text.gameObject.activeInHierarchy ? text.text : null, before;
            if (!string.IsNullOrEmpty(now) && (!s_shown.TryGetValue(text, out before) || before != now))
                Console.WriteLine("[screen] " + now);
            s_shown[text] = now;
        }
    }

    static void Click(string label)
    {
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            Text text = button.GetComponentInChildren<Text>();
            if (button.gameObject.activeInHierarchy && (label == "" || (text != null && string.Equals(text.text, label, StringComparison.OrdinalIgnoreCase))))
            {
                Console.WriteLine("[player] clicked " + (text != null ? text.text : button.name));
                s_shown.Clear();
                button.OnPointerClick(null);
                return;
            }
        }
    }
}
