/*
 * Links the sound and music sliders to saved prefs and to the scene's music and SFX controllers.
 * On enable the sliders take their saved values. ChangeVolume finds the controllers on first use,
 * applies both slider values, and starts a delayed preview sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {
    private SoundManager Instance;
    private MusicController MC;
    private SFXController SC;

    [Header("Settings")]
    [Range(0f, 1f)]
    public float soundVolume = 1f;
    [Range(0f, 1f)]
    public float musicVolume = 1f;

    [Header("Objects")]
    public Slider soundSlider;
    public Slider musicSlider;

    public AudioClip sound;

    private GameManager GM;

    void OnEnable()
    {
        LoadSoundVolume();
    }

    void OnDisable()
    {
    }

    private void LoadSoundVolume()
    {
        // Defaults apply when nothing is saved: sound at full volume, music at 0.65. Both are read
        // before either slider moves, since a moved slider saves both volumes.
        (soundSlider.value, musicSlider.value) = (PlayerPrefs.GetFloat("sound", 1f), PlayerPrefs.GetFloat("music", 0.65f));
    }

    private void SaveSoundVolume()
    {
        // Applies the sound slider value to every AudioVolume in the scene.
        AudioVolume[] sounds = FindObjectsOfType<AudioVolume>();
        if (sounds.Length > 0)
        {
            foreach (AudioVolume volume in sounds)
            {
                volume.ChangeVolume(soundSlider.value);
            }
        }

    }

    public void ChangeVolume()
    {
        // The preview waits 0.05 seconds of real time, so it still plays when timeScale is 0.
        StartCoroutine(SFX_delay());

        if (!MC)
        {
            MC = FindObjectOfType<MusicController>();
        }
        if (!SC)
        {
            SC = FindObjectOfType<SFXController>();
        }
        if (!GM)
        {
            GM = FindObjectOfType<GameManager>();
        }

        // With no music controller in the scene no volume is applied, although the preview
        // coroutine has already started.
        if (!MC)
        {
            return;
        }

        MC.ChangeVolumeMusic(musicSlider.value);
        SC.ChangeVolumeSound(soundSlider.value);
    }

    IEnumerator SFX_delay()
    {
        yield return new WaitForSecondsRealtime(0.05f);

        // The preview plays only if the left mouse button is up, so dragging a slider stays silent
        // until release.
        if (SC && !Input.GetMouseButton(0))
        {
            SC.PlaySFX(sound, SC.transform.position);
        }
    }
}
