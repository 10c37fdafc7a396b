// Stand-in for Unity's WWW (engine not rebuilt): reads local files (path or file:// url) at once; any other url fails with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://"))
                error = "Cannot connect to destination host";
            else if (!File.Exists(path))
                error = "Cannot open file " + path;
            else
                bytes = File.ReadAllBytes(path);
        }

        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public bool isDone => true;
        public override bool keepWaiting => false;

        public void Dispose()
        {
        }
    }
}
