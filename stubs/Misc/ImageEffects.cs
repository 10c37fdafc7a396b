// Stand-in for UnityStandardAssets.ImageEffects: screen effects with nothing to render.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class ContrastStretch : MonoBehaviour
    {
    }

    public class ScreenOverlay : PostEffectsBase
    {
    }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
    }
}
