using UnityEngine;

// Background music, kept across scenes with the camera object it sits on. Audio is not played
// here: the current clip and volume are held for the engine.
public class MusicController : MonoBehaviour
{
    public static MusicController Instance;

    public enum MUSIC_STATE { MAIN_MENU, DUNGEON, BOSS }

    public AudioClip[] mainMenuMusic;
    public AudioClip[] dungeonMusic;
    public AudioClip[] bossMusic;

    public MUSIC_STATE state;
    public AudioClip currentClip;
    public float volume = 0.65f;

    void Awake()
    {
        if (Instance && Instance != this) return;
        Instance = this;
        DontDestroyOnLoad(transform.root.gameObject);
        Init();
    }

    public void Init()
    {
        volume = PlayerPrefs.GetFloat("music", 0.65f);
    }

    // A new state starts a random clip of its list; the same state keeps the clip playing.
    public void ChangeState(MUSIC_STATE state)
    {
        if (this.state == state && currentClip) return;
        this.state = state;
        AudioClip[] clips = state == MUSIC_STATE.MAIN_MENU ? mainMenuMusic : state == MUSIC_STATE.DUNGEON ? dungeonMusic : bossMusic;
        currentClip = clips != null && clips.Length > 0 ? clips[Random.Range(0, clips.Length)] : null;
    }

    public void ChangeVolumeMusic(float volume)
    {
        this.volume = volume;
        PlayerPrefs.SetFloat("music", volume);
    }
}
