// Stand-in for Unity's Camera (engine not rebuilt): an orthographic camera centred on its position over a 1280x800 screen.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float ScreenWidth = 1280f;
        const float ScreenHeight = 800f;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// Unity's Camera.main gives null when no enabled camera is tagged MainCamera; this one
        /// falls back to the first active, enabled camera found.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (!cam.isActiveAndEnabled)
                        continue;
                    if (cam.gameObject.tag == "MainCamera")
                        return cam;
                    if (first == null)
                        first = cam;
                }
                return first;
            }
        }

        float UnitsPerPixel => 2f * orthographicSize / ScreenHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - ScreenWidth / 2f) * u, c.y + (position.y - ScreenHeight / 2f) * u, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + ScreenWidth / 2f, (position.y - c.y) / u + ScreenHeight / 2f, position.z - c.z);
        }
    }
}
