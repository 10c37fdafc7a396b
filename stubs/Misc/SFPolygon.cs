// Stand-in for the Super Fast Soft Shadows shadow caster: nothing to render.
using UnityEngine;

public class SFPolygon : MonoBehaviour
{
}
