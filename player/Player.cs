// The start: does Unity's part. It boots the game, then reads commands from standard input, one a
// line, each followed by one frame of 1/60 s (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Player
{
    public static void Main()
    {
        // Threads that have not set their own culture format numbers invariantly, so the slider
        // values, vectors and colours that Show prints read the same on every machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Boot();
        string line;
        // The loop stops when Engine.quit is set or standard input ends. Each command's output is
        // written before the next line is read.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            Console.Write(Do(line));
    }

    /// <summary>Boots as Unity does: layers, prefabs and scenes, the BeforeSceneLoad methods, then scene Title.</summary>
    public static void Boot()
    {
        Engine.Reset();
        // These layer numbers back the NameToLayer calls in Scenes.cs for units, map tiles and
        // blocks, so they are declared before any prefab or scene is registered.
        LayerMask.Declare(8, "Unit");
        LayerMask.Declare(9, "Map");
        LayerMask.Declare(10, "Block");
        // Prefabs and scenes are registered before the init methods run, so any Resources.Load or
        // LoadScene those methods make can find them.
        RegisterPrefabs();
        RegisterScenes();
        // Types are sorted by full name with ordinal comparison so the init methods run in the
        // same order on every run. Only static methods of the assembly holding SRF are scanned,
        // and Invoke(null, null) means they must take no parameters.
        foreach (MethodInfo method in typeof(SRF).Assembly.GetTypes().OrderBy(t => t.FullName, StringComparer.Ordinal)
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                method.Invoke(null, null);
        SceneManager.LoadScene("Title");
    }

    static void Frames(int count)
    {
        // A quit raised during any frame ends the batch early, and the remaining frames are
        // dropped.
        for (int i = 0; i < count && !Engine.quit; i++) Engine.Frame();
    }

    /// <summary>The active object of that name, if any.</summary>
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # print nothing and run no frame.
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        string output = "";
        switch (w[0])
        {
            // This returns before the shared trailing frame, so "wait 60" runs exactly 60 frames,
            // one second. A missing or non-integer count throws.
            case "wait":
                Frames(int.Parse(w[1]));
                return "";
            case "key":
                // Enum.Parse matches KeyCode names case-sensitively. "key Space 3" holds the key
                // for 3 frames, then the trailing frame sees it released, 4 frames in all.
                KeyCode key = Enum.Parse<KeyCode>(w[1]);
                Input.SetKey(key, true);
                Frames(w.Length > 2 ? int.Parse(w[2]) : 1);
                Input.SetKey(key, false);
                break;
            case "click":
                // The listener is called directly, with no mouse input. A missing or
                // non-interactable button is reported in the output, but the trailing frame still
                // runs.
                Button button = Find(w[1])?.GetComponent<Button>();
                if (button == null) output = "no button " + w[1] + "\n";
                else if (!button.interactable) output = w[1] + " is not interactable\n";
                else button.onClick.Invoke();
                break;
            case "tap":
                // "tap right" uses mouse button 1. Any other word, or none, uses button 0 at the
                // current mousePosition.
                int mouse = w.Length > 1 && w[1] == "right" ? 1 : 0;
                Input.SetMouseButton(mouse, true);
                Frames(1);
                Input.SetMouseButton(mouse, false);
                break;
            case "drag":
                // The offset is split into ten equal steps. "drag 100 50" moves the mouse (10, 5)
                // a frame: one press frame, ten move frames, then release and the trailing frame,
                // 12 frames in all.
                Vector3 step = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)) / 10f;
                Input.SetMouseButton(0, true);
                Frames(1);
                for (int i = 0; i < 10; i++) { Input.mousePosition += step; Frames(1); }
                Input.SetMouseButton(0, false);
                break;
            case "slide":
                Slider slider = Find(w[1])?.GetComponent<Slider>();
                if (slider == null) output = "no slider " + w[1] + "\n";
                else slider.value = float.Parse(w[2], CultureInfo.InvariantCulture);
                break;
            case "show":
                output = Show();
                break;
            default:
                // An unknown command returns at once and does not run the trailing frame.
                return "unknown command: " + w[0] + "\n";
        }
        // Every known command ends with one frame, so its effect is settled before the next
        // command or a later show.
        Frames(1);
        return output;
    }

    /// <summary>What the screen shows, a line each.</summary>
    public static string Show()
    {
        var s = new StringWriter();
        s.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // The active objects are taken once, so every section below reports the same set of
        // objects.
        GameObject[] shown = Engine.objects.Where(o => o.activeInHierarchy).ToArray();
        foreach (GameObject o in shown)
        {
            // Newlines become " / " to keep one output line per object.
            if (o.GetComponent<Text>() is Text text) s.WriteLine("text " + o.name + ": " + text.text.Replace("\n", " / "));
            if (o.GetComponent<Button>() is Button button) s.WriteLine("button " + o.name + (button.interactable ? "" : " (not interactable)"));
            // Only interactable sliders are listed, which leaves out the unit hpSlider that
            // Scenes.cs makes non-interactable.
            if (o.GetComponent<Slider>() is Slider slider && slider.interactable) s.WriteLine("slider " + o.name + ": " + slider.value);
            if (o.GetComponent<Image>() is Image image && image.sprite != null) s.WriteLine("picture " + o.name + ": " + image.sprite.name);
        }
        // A playing, looping AudioSource counts as BGM, such as the bgmSource that Sound sets to
        // loop.
        foreach (AudioSource bgm in shown.SelectMany(o => o.GetComponents<AudioSource>()).Where(a => a.loop && a.isPlaying))
            s.WriteLine("bgm " + bgm.clip.name + " (volume " + bgm.volume + ")");
        // Find only returns an active FadeImage, so there is no fade line until FadeScreen has
        // built its overlay.
        if (Find("FadeImage")?.GetComponent<Image>() is Image fade) s.WriteLine("fade " + fade.color);
        foreach (GameObject o in shown.Where(o => o.tag == "Player" || o.tag == "Block"))
            s.WriteLine(o.tag + " " + o.name + " " + o.transform.position);
        return s.ToString();
    }
}
