using System;
using System.Globalization;
using System.IO;
using System.Linq;
using com.gallenia.anative;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part of a session: a device of the given screen size (a TV or not) running the
/// game's scene, and the player's input, one command at a time.
/// </summary>
public class Session
{
    public const string Help = "commands: wait SECONDS, tap, click NAME [N], key, back, quit";

    public Session(int width, int height, bool tv, string dataPath)
    {
        Application.persistentDataPath = dataPath;
        Application.platform = RuntimePlatform.Android;
        Screen.SetResolution(width, height, true);
        ANative.tv = tv;
        Scene.Load();
        // The scene finishes loading, as a device shows the app before the player can touch it.
        Engine.RunSeconds(1);
    }

    /// <summary>Runs one command and tells what is on screen afterwards.</summary>
    public string Run(string command)
    {
        string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        float seconds;
        int nth = 1;
        switch (words.Length == 0 ? "" : words[0])
        {
            case "wait":
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    return Help;
                Engine.RunSeconds(seconds);
                break;
            case "tap":
                Tap();
                break;
            case "click":
                if (words.Length < 2 || words.Length > 3 || (words.Length == 3 && !int.TryParse(words[2], out nth)))
                    return Help;
                var button = FindButton(words[1], nth);
                if (button == null)
                    return "no visible button " + words[1] + "\n" + Status();
                button.onClick.Invoke();
                Engine.Frame();
                break;
            case "key":
                // Submit also presses the selected button, as the standalone input module does.
                var selected = EventSystem.current.currentSelectedGameObject;
                var submitted = selected == null ? null : selected.GetComponent<Button>();
                Engine.Press("Submit", "space");
                if (submitted != null && submitted.isActiveAndEnabled && submitted.IsInteractable())
                    submitted.onClick.Invoke();
                Engine.Frame();
                break;
            case "back":
                Engine.Press("Cancel", "escape");
                Engine.Frame();
                break;
            default:
                return Help;
        }
        return Status();
    }

    /// <summary>The nth button of that name, top screen first, among the shown screens'
    /// active and interactable buttons.</summary>
    public Button FindButton(string name, int nth = 1)
    {
        return UIController.SharedInstance().GetComponentsInChildren<UIScreen>().Where(s => s.IsVisible()).Reverse()
            .SelectMany(s => s.GetComponentsInChildren<Button>()).Where(b => b.name == name && b.IsInteractable())
            .Skip(nth - 1).FirstOrDefault();
    }

    /// <summary>A tap on the screen: the top screen's tap area, if it has one, takes it as a
    /// click; the scripts see it as a touch.</summary>
    public void Tap()
    {
        var top = UIController.SharedInstance().GetCurrentScreen();
        var area = top == null ? null : top.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "TapArea" && b.IsInteractable());
        Engine.Tap();
        if (area != null)
            area.onClick.Invoke();
        Engine.Frame();
    }

    public string Status()
    {
        var shown = UIController.SharedInstance().GetComponentsInChildren<UIScreen>().Where(s => s.IsVisible()).Select(s => s.screenId);
        var global = GlobalHelper.SharedInstance();
        return string.Format("[{0}] state={1} score={2} apples={3}", string.Join(", ", shown), global.gameState,
            global.gamePlay.scoreLabel.text, GlobalHelper.getCore().getApples());
    }
}

public static class Program
{
    const string Usage = "usage: Example [--size WIDTHxHEIGHT] [--tv] [--data DIR] [--seed N] [COMMAND_FILE]";

    public static int Main(string[] args)
    {
        int width = 1080, height = 1920;
        bool tv = false;
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "snake-climber");
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            string[] size;
            int seed;
            if (args[i] == "--tv")
                tv = true;
            else if (args[i] == "--size" && i + 1 < args.Length && (size = args[++i].Split('x')).Length == 2
                     && int.TryParse(size[0], out width) && int.TryParse(size[1], out height))
                continue;
            else if (args[i] == "--data" && i + 1 < args.Length)
                data = args[++i];
            else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[++i], out seed))
                UnityEngine.Random.InitState(seed);
            else if (!args[i].StartsWith("--") && File.Exists(args[i]))
                input = new StreamReader(args[i]);
            else
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
        }

        var session = new Session(width, height, tv, data);
        Console.WriteLine(session.Status());
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (line == "quit")
                break;
            Console.WriteLine("> " + line);
            Console.WriteLine(session.Run(line));
        }
        PlayerPrefs.Save();
        return 0;
    }
}
