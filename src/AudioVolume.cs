using UnityEngine;

// A sound source in the scene told of sound volume changes; audio is not played, so nothing follows.
public class AudioVolume : MonoBehaviour
{
    public void ChangeVolume(float volume)
    {
    }
}
