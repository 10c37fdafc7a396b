using UnityEngine;

// A sound source in the scene that follows the sound volume setting.
public class AudioVolume : MonoBehaviour
{
    public float volume = 1f;

    public void ChangeVolume(float volume)
    {
        this.volume = volume;
    }
}
