/*
 * Drives full-screen fades and scene changes through one Image. On start it fades from black to
 * clear; in a connected Photon room with a GameManager it first tells the other clients it has
 * loaded and holds black until the local player exists. LoadScene fades to black and loads the
 * target, but with random events it may send the player to a shop, ambush or treasury scene
 * instead. LoadScene_Network fades the other clients through an RPC and then loads with
 * PhotonNetwork.LoadLevel.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

[RequireComponent(typeof(PhotonView))]
public class Fading : MonoBehaviourPun
{
    public static Fading Instance { get; set; }

    public Image fadeImage;
    public float duration;
    private const string loadingScreenScene = "_loadingScreen";
    public float campMod;

    private void Awake()
    {
        // The last Fading to wake becomes Instance, and the static loaders use it, so they need a
        // Fading already awake in the scene.
        Instance = this;
    }


    IEnumerator Start()
    {
        if (PhotonNetwork.IsConnected && GameManager.Instance)
        {
            //send event about loaded
            RaiseEventOptions reo = new RaiseEventOptions() { Receivers = ReceiverGroup.Others };
            SendOptions so = new SendOptions() { Reliability = true};
            PhotonNetwork.RaiseEvent((byte)CustomEvents.LoadedEvent, "", reo, so);

            fadeImage.gameObject.SetActive(true);
            fadeImage.color = Color.black;

            Debug.Log("loaded players: " + GenerateSync.playersCount);
            Debug.Log("players count: " + PhotonNetwork.CurrentRoom.PlayerCount);

            // Polls every 0.05 s of real time, so it still runs if timeScale is 0 from an earlier
            // FadeToBlack, and it keeps the screen black until Player_Mine returns a player.
            while (GameManager.Instance.Player_Mine() == null)
            {
                fadeImage.gameObject.SetActive(true);
                fadeImage.color = Color.black;

                Debug.Log("loaded players: " + GenerateSync.playersCount);
                Debug.Log("players count: " + PhotonNetwork.CurrentRoom.PlayerCount);

                yield return new WaitForSecondsRealtime(.05f);
            }                    
                                                
            Debug.Log("while ended! players count: " + PhotonNetwork.CurrentRoom.PlayerCount);
        }

        // Restores the time that FadeToBlack paused before the load; timeScale is global and
        // carries over across scene loads.
        Time.timeScale = 1;
        StartCoroutine(FadeToClear());
    }

    public static void LoadScene(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true, bool useRandomEvents = true)
    {
        // Stopping coroutines keeps an earlier fade or load from finishing after this one has
        // started.
        Instance.StopAllCoroutines();
        // loc is stored as the requested scene even when a detour scene is loaded instead.
        FileBasedPrefs.SetString("loc", sceneName);

        if (useRandomEvents)
        {
            // prevLocation holds the scene being left. The else branch deletes it, so it stays set
            // only when a detour is chosen.
            PlayerPrefs.SetString("prevLocation", SceneManager.GetActiveScene().name);
        }

        // Each branch draws a fresh Random.value, so the chances chain. At trader level 0 the shop
        // gets 0.05, an ambush 0.95 × 0.06 = 0.057, and the treasury 0.893 × 0.03 ≈ 0.027. No
        // detour happens for mainMenu, world, boss arenas, or when no GameManager exists.
        if (useRandomEvents && sceneName!= "mainMenu" && sceneName != "world" && GameManager.Instance && !GameManager.Instance.BossArena && Random.value < TraderChance(FileBasedPrefs.GetInt("bld_trader", 0)))
        {
            Instance.StartCoroutine(Instance.FadeToBlack("_shop", destroyCamera, useLoadingScreen));
        }
        else if (useRandomEvents && sceneName != "mainMenu" && sceneName != "world" && GameManager.Instance && !GameManager.Instance.BossArena && Random.value < 0.06f)
        {
            if(Random.value < 0.5f)
                Instance.StartCoroutine(Instance.FadeToBlack("_ambush", destroyCamera, useLoadingScreen));
            else
                Instance.StartCoroutine(Instance.FadeToBlack("_ambush2", destroyCamera, useLoadingScreen));

        }
        else if (useRandomEvents && sceneName != "mainMenu" && sceneName != "world" && GameManager.Instance && !GameManager.Instance.BossArena && Random.value < 0.03f)
        {
            Instance.StartCoroutine(Instance.FadeToBlack("_treasury1", destroyCamera, useLoadingScreen));
        }
        else
        {
            PlayerPrefs.DeleteKey("prevLocation");
            Instance.StartCoroutine(Instance.FadeToBlack(sceneName, destroyCamera, useLoadingScreen));
        }

        FileBasedPrefs.ManualySave();
    }
    /// <summary>
    /// Unlike LoadScene, this path skips random detours, the loading screen and prevLocation.
    /// </summary>
    public static void LoadScene_Network(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
    {
        Instance.StopAllCoroutines();
        FileBasedPrefs.SetString("loc", sceneName);

        Instance.StartCoroutine(Instance.NetworkLoading(sceneName));
 
        FileBasedPrefs.ManualySave();
    }


    /// <summary>
    /// Часто трактиры встречаются иногда
    /// чем выше уровень трактира тем выше шанс встретить его
    /// </summary>
    /// <param name="lvl"></param>
    /// <returns></returns>
    static float TraderChance(int lvl)
    {
        // The base is 0.05 plus a bonus by level; for example, level 3 gives 0.05 + 0.08 = 0.13.
        // Levels outside 1–5, including 0, keep 0.05.
        float chance = 0.05f;

        if (lvl == 1)
            chance += 0.03f;

        else if (lvl == 2)
            chance += 0.05f;

        else if (lvl == 3)
            chance += 0.08f;

        else if (lvl == 4)
            chance += 0.12f;

        else if (lvl == 5)
            chance += 0.15f;





        return chance;
    }

    public IEnumerator FadeToClear()
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = Color.black;

        // Each frame, Lerp closes 5% × duration of the remaining gap, so duration must be
        // positive. The loop ends once Unity's approximate Color equality treats the colour as
        // clear.
        while (fadeImage.color != Color.clear)
        {
            fadeImage.color = Color.Lerp(fadeImage.color, Color.clear, .05f * duration);
            yield return new WaitForEndOfFrame();
        }

        fadeImage.gameObject.SetActive(false);
    }

    public IEnumerator FadeToBlack_Simple()
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = Color.clear;

        while (fadeImage.color != Color.black)
        {
            fadeImage.color = Color.Lerp(fadeImage.color, Color.black, .1f * duration);
            yield return null;
        }
    }

    IEnumerator FadeToBlack(string sceneName, bool destroyCamera = false, bool useLoadingScreen=true)
    {
        fadeImage.gameObject.SetActive(true);
       
        // Pausing time does not stall this loop, because it yields per frame and Lerp uses no
        // deltaTime. The fade starts from the image's current colour.
        Time.timeScale = 0;

        while (fadeImage.color != Color.black)
        {
            fadeImage.color = Color.Lerp(fadeImage.color, Color.black, .1f * duration);
            yield return null;
        }

        // With the loading screen, the target goes into the sceneName file pref, and
        // _loadingScreen is loaded instead of the target.
        if (useLoadingScreen)
        {
            FileBasedPrefs.SetString("sceneName", sceneName);
            SceneManager.LoadScene(loadingScreenScene);
        }
        else
        {
            SceneManager.LoadScene(sceneName);
        }
    }

    /// <summary>
    /// Only fades to black: it loads nothing and leaves timeScale alone.
    /// </summary>
    IEnumerator FadeToBlack_Network(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = Color.clear;

        while (fadeImage.color != Color.black)
        {
            fadeImage.color = Color.Lerp(fadeImage.color, Color.black, .1f * duration);
            yield return null;
        }
    }

    IEnumerator NetworkLoading(string sceneName)
    {
        Debug.Log("send fade me");
        // Other clients fade themselves through FadeMe. This client then fades locally and calls
        // LoadLevel, which in PUN also moves the other clients when automatic scene sync is
        // enabled.
        photonView.RPC("FadeMe", RpcTarget.Others);
        Debug.Log("sended!");

        fadeImage.gameObject.SetActive(true);
        fadeImage.color = Color.clear;

        Debug.Log("wait for fade...");
        while (fadeImage.color != Color.black)
        {
            fadeImage.color = Color.Lerp(fadeImage.color, Color.black, .1f * duration);
            yield return null;
        }

        Debug.Log("try load level!");
        PhotonNetwork.LoadLevel(sceneName);
    }

    [PunRPC]
    public void FadeMe()
    {
        // Fades to black without loading or pausing time, and shows a loading message when a
        // WorldNetworkManager exists.
        StartCoroutine(FadeToBlack_Simple());

        if(WorldNetworkManager.Instance)
            WorldNetworkManager.Instance.ShowProgressText("Загрузка уровня");
    }
}
