// Stand-in for Unity's Screen, Cursor and CursorLockMode (engine not rebuilt): a fixed 1280x800 screen and a cursor state holder.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 800;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
