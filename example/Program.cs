// The start: plays the engine's part for a new player, from the main menu into the tutorial level.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Last active scene name that RunUntil printed; the tutorial wait in Main compares against it,
    /// so it is only as current as the latest RunUntil check.
    /// </summary>
    static string scene = "";

    // Runs frames in small batches until the condition holds, printing each scene as it loads.
    static void RunUntil(Func<bool> done, int maxFrames = 3000)
    {
        // i counts frames already run, five per batch; with the default 3000 the loop stops after
        // 600 batches and returns quietly even if done never held.
        for (int i = 0; ; i += 5)
        {
            if (SceneManager.GetActiveScene().name != scene)
            {
                scene = SceneManager.GetActiveScene().name;
                Console.WriteLine("scene loaded: " + scene);
            }
            // The condition is tested before any frames run, so one already true returns at once
            // without advancing the engine.
            if (done() || i >= maxFrames)
                return;
            EngineHost.RunFrames(5);
        }
    }

    static void Click(string button)
    {
        Console.WriteLine("click: " + button);
        // GameObject.Find only sees active objects, so a hidden or missing button, or one without
        // a Button, throws here; onClick is invoked directly, with no pointer event.
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    static GameObject Player() => GameObject.FindGameObjectWithTag("Player");

    public static int Main()
    {
        // A new user: prefs and saves start empty in a fresh data folder.
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dungeon-example-" + Guid.NewGuid().ToString("N"));
        // A fresh GUID folder gives each run empty prefs and saves; the variable is set before
        // anything is registered or loaded.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
        Console.WriteLine("data folder: " + data);
        Host.RegisterAll();
        SceneManager.LoadScene("mainMenu");
        // The lambda returns a GameObject, which Unity converts to true once the object exists.
        RunUntil(() => GameObject.Find("ButtonEnglish"));
        EngineHost.RunFrames(60);

        Click("ButtonEnglish");
        EngineHost.RunFrames(10);
        Click("ButtonPC");
        // Player() is called twice: the first call, tested as a bool, keeps the second from
        // touching a null object.
        RunUntil(() => scene == "_tutorial_light" && Player() && Player().activeInHierarchy);
        EngineHost.RunFrames(60);

        Console.WriteLine("prefs a new game wrote:");
        foreach (string key in new[] { "lang", "Autosave", "bld_war", "bld_base", "catacombs", "gems", "invite", "tutorialCheck", "Ultimate" })
            Console.WriteLine("  FBP " + key + " = " + FileBasedPrefs.GetInt(key, 0));
        Console.WriteLine("  FBP loc = " + FileBasedPrefs.GetString("loc", ""));
        foreach (string key in new[] { "input", "autoTarget", "dirArrow", "year", "curDeep" })
            Console.WriteLine("  PP " + key + " = " + PlayerPrefs.GetInt(key, 0));

        Generation gen = GenerationManager.Instance.GEN;
        GameObject stairs = GameObject.FindGameObjectWithTag("Stairs");
        // A null gen.floor is reported as a prebuilt level instead of generated sizes, and a
        // missing Stairs object prints none.
        Console.WriteLine("floor: location " + GameManager.Instance.location + ", map " + GenerationManager.Instance.mapType
            + (gen.floor != null ? ", generated " + gen.sizeX + "x" + gen.sizeY : ", prebuilt level")
            + ", stairs at " + (stairs ? stairs.transform.position.ToString() : "none"));

        // The mentor greets the recruit first; E (Confirm) turns the pages until the tutorial asks to walk over.
        LocationManager_TutorialLight tutorial = UnityEngine.Object.FindObjectOfType<LocationManager_TutorialLight>();
        int pages = 0;
        // At most 20 presses; pages ends as the number made, or 20 if MoveToMe never came.
        for (; pages < 20 && tutorial.state != LocationManager_TutorialLight.States.MoveToMe; pages++)
        {
            // Each press holds E for 2 frames, then waits 30 before the state is tested again.
            Input.SetKey(KeyCode.E, true);
            EngineHost.RunFrames(2);
            Input.SetKey(KeyCode.E, false);
            EngineHost.RunFrames(30);
        }
        Console.WriteLine("pressed E " + pages + " times through the mentor's greeting; tutorial step: " + tutorial.state);

        Transform player = Player().transform;
        Vector3 before = player.position;
        Console.WriteLine("player " + player.name + " at " + before);
        // D and W are held together for 40 frames, then 5 more frames pass after release before
        // the position is read.
        Input.SetKey(KeyCode.D, true);
        Input.SetKey(KeyCode.W, true);
        EngineHost.RunFrames(40);
        Input.SetKey(KeyCode.D, false);
        Input.SetKey(KeyCode.W, false);
        EngineHost.RunFrames(5);
        Console.WriteLine("player moved with D+W for 40 frames: " + before + " -> " + player.position);

        EngineHost.Quit();
        Console.WriteLine(EngineHost.Errors.Count == 0 ? "no errors" : EngineHost.Errors.Count + " errors:");
        foreach (string e in EngineHost.Errors)
            Console.WriteLine(e);
        // The exit code is 0 only when EngineHost recorded no errors, otherwise 1.
        return EngineHost.Errors.Count == 0 ? 0 : 1;
    }
}
