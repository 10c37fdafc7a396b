// Stand-in for Unity's WWW (engine not rebuilt): reads local files (path or file:// url) at once; any other url fails with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://"))
                error = "Cannot connect to destination host";
            else if (!File.Exists(path))
                error = "Cannot open file " + path;
            else
                bytes = File.ReadAllBytes(path);
        }

        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;

        public void Dispose()
        {
        }
    }
}
