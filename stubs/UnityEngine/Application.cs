// Stand-in for Unity's Application (engine not rebuilt): data folder from GAME_DATA_DIR, dataPath/streamingAssetsPath in the Assets folder
// beside the built program (the build copies it there) or, failing that, in the nearest folder above it that holds one.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string repo;

        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "dungeon-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => Path.Combine(RepoDir, "Assets");
        public static string streamingAssetsPath => Path.Combine(RepoDir, "Assets", "StreamingAssets");

        static string RepoDir
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_REPO_DIR");
                if (!string.IsNullOrEmpty(env))
                    return env;
                if (repo == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null && repo == null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                            repo = d.FullName;
                    repo ??= Directory.GetCurrentDirectory();
                }
                return repo;
            }
        }
    }
}
