using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts with an empty engine, fresh prefs and saves, and no Photon connection.
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        // The server's callbacks of the last test's connection arrive in one frame of the empty world.
        Photon.Pun.PhotonNetwork.Disconnect();
        EngineHost.RunFrames(1);
        EngineHost.Reset();
        // Game statics a new process starts with: the tutorial locks the attacks until it teaches them.
        LocationManager_TutorialLight.CanUse_AttackSpd = LocationManager_TutorialLight.CanUse_AttackSpec = LocationManager_TutorialLight.CanUse_AttackStr = true;
    }

    protected static void Frames(int n) => EngineHost.RunFrames(n);

    // A key pressed for one frame and released.
    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    // What a new launch sees: the engine rebuilt and the prefs files read back from disk.
    protected void Relaunch()
    {
        EngineHost.Quit();
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(dataDir, "elsewhere"));
        FileBasedPrefs.HasKey("x");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
    }

    // Steps off the floor, then onto the spot, so its trigger is entered anew.
    protected static void StepOnto(Transform player, Vector3 to)
    {
        player.position = to + new Vector3(0, 100);
        Frames(1);
        player.position = to;
        Frames(1);
    }

    // The player walks there: the movement keys are held toward the spot until it is reached.
    protected static void WalkTo(Transform player, Vector2 to)
    {
        for (int i = 0; i < 600 && ((Vector2)player.position - to).magnitude > 0.15f; i++)
        {
            Vector2 d = to - (Vector2)player.position;
            Input.SetKey(KeyCode.D, d.x > 0.1f);
            Input.SetKey(KeyCode.A, d.x < -0.1f);
            Input.SetKey(KeyCode.W, d.y > 0.1f);
            Input.SetKey(KeyCode.S, d.y < -0.1f);
            Frames(1);
        }
        foreach (KeyCode key in new[] { KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S })
            Input.SetKey(key, false);
        Frames(2);
    }

    // The player walks round the walls and props: from cell to cell over the floor's open cells (4 sides) that
    // hold no solid collider without a body, then to the spot.
    protected static void WalkAround(Transform player, Vector2 to)
    {
        bool[,] open = GameManager.Instance.WG.passageMap;
        (int, int) Cell(Vector2 p) => (Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
        (int x, int y) from = Cell(player.position), goal = Cell(to);
        var back = new Dictionary<(int, int), (int, int)> { [from] = from };
        var todo = new Queue<(int x, int y)>(new[] { from });
        while (todo.Count > 0 && !back.ContainsKey(goal))
        {
            var (x, y) = todo.Dequeue();
            foreach (var n in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                if (open[n.Item1, n.Item2] && !Array.Exists(Physics2D.OverlapCircleAll(new Vector2(n.Item1, n.Item2), 0.3f), c => !c.isTrigger && !c.GetComponentInParent<Rigidbody2D>())
                    && back.TryAdd(n, (x, y)))
                    todo.Enqueue(n);
        }
        var path = new List<(int x, int y)>();
        for (var c = goal; back.ContainsKey(c) && c != from; c = back[c])
            path.Insert(0, c);
        foreach (var (x, y) in path)
            WalkTo(player, new Vector2(x, y));
        WalkTo(player, to);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
