// Stand-in for Unity's Resolution (engine not rebuilt): a screen size.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
