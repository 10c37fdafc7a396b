using UnityEngine;

// Base of a scene's script (the tutorial level overrides the end of the tutorial).
public class ScriptManager : MonoBehaviour
{
    public virtual void EndOfTutorial()
    {
    }
}
