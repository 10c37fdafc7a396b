/*
 * Runs the loading screen that sits between scenes. Start applies the saved language, reads the
 * target scene name from FileBasedPrefs and calls LoadLevel. LoadLevel shows one tip and starts
 * the loading coroutine. The coroutine animates a progress bar that is not tied to real progress,
 * requests the real asynchronous load, then sets the bar near full. Update fades the current tip
 * in and pulses the "loading" label each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    public Image ProgressBar;
    public Text loadingText, loadingTextProgress;
    public string[] TipsArrayString;
    public Text TipsArrayText;
    private int tipsIndex = 0;
    private List<int> oldIndexArray;
    private float progress;
    public bool pause = false;

    private void Start()
    {
        oldIndexArray = new List<int>();
        // A saved "lang" of 0 selects English and any other value selects Russian.
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");
        LoadLevel(FileBasedPrefs.GetString("sceneName", ""));
        print("scene name: " + FileBasedPrefs.GetString("sceneName", ""));
    }

    private void Update()
    {
        // NextTip sets the tip colour to clear, so its alpha climbs toward 1 here by 5% of the
        // remaining gap each frame.
        if (TipsArrayText.color.a < 1)
        {
            TipsArrayText.color = Color.Lerp(TipsArrayText.color, Color.white, 0.05f);
        }

        loadingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_loading") + "...";
        // PingPong over 0.6 plus 0.35 makes the label's alpha swing between 0.35 and 0.95.
        loadingText.color = new Color(1, 1, 1, (Mathf.PingPong(Time.time, 0.6f) + 0.35f));
    }

    public void LoadLevel(string scene)
    {
        NextTip();
        StartCoroutine(LoadAsynchronously(scene));
    }

    AsyncOperation operation;

    IEnumerator LoadAsynchronously(string sceneName)
    {
        progress = 0;
        // The bar only simulates progress up to 80%, with steps of 0.01 to 0.05 every 5 ms of real
        // time. That takes about 16 steps at the largest step size and 80 at the smallest.
        while (progress < 0.8f)
        {
            ProgressBar.fillAmount = progress;
            loadingTextProgress.text = (int)(progress * 100) + "%";
            progress += Random.Range(0.01f, 0.05f);
            yield return new WaitForSecondsRealtime(0.005f);
        }
        try
        {
            operation = SceneManager.LoadSceneAsync(sceneName);
            // While pause is true, allowSceneActivation stays false, so the scene finishes loading
            // but does not switch in.
            operation.allowSceneActivation = !pause;
        }
        catch (System.Exception e)
        {
            Debug.Log("ERRRORR: " + e);
            // If the requested load throws, the scene named under "locationStringBckp" is loaded
            // instead, with the same pause handling.
            operation = SceneManager.LoadSceneAsync(FileBasedPrefs.GetString("locationStringBckp", ""));
            operation.allowSceneActivation = !pause;
        }

        // The shown value jumps to 0.95 plus up to 0.05, so the text reads roughly 95% or more.
        progress = 0.95f + Random.Range(0, 0.05f);
        ProgressBar.fillAmount = progress;
        loadingTextProgress.text = (int)(progress * 100) + "%";
    }

    private void OnApplicationQuit()
    {
        // On quit, maxRaids goes up by one. maxDeep is raised to realDeep + 1 only if that is
        // larger; for example, realDeep 3 with maxDeep 2 gives maxDeep 4.
        FileBasedPrefs.SetInt("maxRaids", FileBasedPrefs.GetInt("maxRaids", 0) + 1);
        PlayerPrefs.SetInt("NewItem", 0);
        FileBasedPrefs.SetInt("clearsList", 0);
        if (FileBasedPrefs.GetInt("realDeep", 0) + 1 > FileBasedPrefs.GetInt("maxDeep", 0)) FileBasedPrefs.SetInt("maxDeep", FileBasedPrefs.GetInt("realDeep", 0) + 1);
    }
    
    private void NextTip()
    {
        int nextIndex = 0;
        int tryIndex = 0;
        do
        {
            nextIndex = Random.Range(0, TipsArrayString.Length);
            tryIndex++;
            // oldIndexArray is never cleared, so once every tip has been shown, all 40 draws fail
            // and the previous tip text stays.
            if (tryIndex > 40) return;
        } while (oldIndexArray.Contains(nextIndex));

        TipsArrayText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(TipsArrayString[nextIndex]);
        TipsArrayText.gameObject.SetActive(true);
        TipsArrayText.color = Color.clear;
        oldIndexArray.Add(nextIndex);
        tipsIndex++;
    }
}
