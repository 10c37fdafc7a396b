// Stand-in for the Super Fast Soft Shadows light: nothing to render.
using UnityEngine;

public class SFLight : MonoBehaviour
{
}
