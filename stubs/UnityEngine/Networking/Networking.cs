// Stand-in for Unity's UnityEngine.Networking namespace (engine not rebuilt): only named by a using directive.
namespace UnityEngine.Networking
{
    internal static class NetworkingNamespace
    {
    }
}
