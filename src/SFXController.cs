/*
 * A singleton that reads the sound volume from PlayerPrefs "sound" (default 1) on Awake. Every
 * PlaySFX overload ends by recording a clip, the array form picks one clip at random and an empty
 * array records nothing, and ChangeVolumeSound stores the volume back.
 */
using UnityEngine;

// Sound effects. Audio is not played here: the last clip is held.
public class SFXController : MonoBehaviour
{
    public static SFXController Instance;

    public AudioClip DefMenuSound;

    public float volume = 1f;
    public AudioClip lastClip;

    void Awake()
    {
        // A second instance leaves Instance unchanged and does not load the volume.
        if (Instance && Instance != this) return;
        Instance = this;
        volume = PlayerPrefs.GetFloat("sound", 1f);
    }

    public void PlaySFX(AudioClip clip, Vector3 position, float volume = 1, float pitch = 1)
    {
        lastClip = clip;
    }

    public void PlaySFX(AudioClip clip)
    {
        PlaySFX(clip, transform.position);
    }

    public void PlaySFX(AudioClip[] clips, Vector3 position, float volume = 1, float pitch = 1)
    {
        if (clips.Length > 0) PlaySFX(clips[Random.Range(0, clips.Length)], position, volume, pitch);
    }

    public void ChangeVolumeSound(float volume)
    {
        this.volume = volume;
        PlayerPrefs.SetFloat("sound", volume);
    }
}
