// Stand-in for the sprite outline script: holds its colour; there is no outline to redraw.
using UnityEngine;

public class SpriteOutline : MonoBehaviour
{
    public Color color;

    public void Regenerate()
    {
    }
}
