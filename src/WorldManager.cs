/*
 * Runs the world-map scene. Awake first replays a pending dungeon restart ("reloadDung") by
 * charging the entry fee and loading the floor scene, then returns early. Otherwise it clears
 * TempSavingManager's saved keys, applies translations and unlocks, and fills the details panel
 * for the saved "CurLocation". Buttons and gamepad input in Update choose a location, show the fee
 * warning, and start or leave. ButContinue is where a run begins: it sets the Endless flag or
 * charges pricePercents of the money, saves the location and fades into "floor_" plus the location
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;


public class WorldManager : MonoBehaviour
{
    public bool skipIfCatacombsOnly = false;

    /// <summary>
    /// Indexed in parallel with worldButtons, so there must be at least as many buttons as
    /// locations.
    /// </summary>
    public LocationsClass[] locationsList;
    public int locationIndex;

    [Header("UI")]
    public GameObject WarningGo;
    public GameObject TutorialWarning;
    public GameObject TutButton;
    public Text locationsCounter;
    public Image[] worldButtons;
    public Image Icon;
    public Text locationTitle;
    public Text locationDesc;
    public Text locationPrice;
    public Image Icon2;
    public Text locationTitle2;
    public Text maxCoins;
    public Text maxGems;
    [Header("Gamepad")]
    public Scrollbar VerticalMap;

    [Header("Audio")]
    public AudioClip ClickSFX;
    SFXController SFX;
    int count = 0;

    [Header("Leaderboard and Network")]
    public GameObject but_rating;
    public GameObject but_connect;
    public GameObject leadsGO;

    void Awake()
    {
        locationIndex = FileBasedPrefs.GetInt("CurLocation", 0);

        SettingsManager.UpdateCurrentLocalization();

        // Undoes TempSavingManager's saved removals: each key in the colon-joined list has its
        // "tso_" value reset to 0, then the list is deleted.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("tso__LIST")))
        {
            foreach (var item in PlayerPrefs.GetString("tso__LIST").Split(':'))
            {
                PlayerPrefs.SetInt("tso_" + item, 0);
            }
            PlayerPrefs.DeleteKey("tso__LIST");
        }

        if (PlayerPrefs.GetInt("reloadDung") == 1)
        {
            PlayerPrefs.SetInt("curDeep", 1);
            PlayerPrefs.SetInt("newDungeon", 0);

            // Endless runs are free. Otherwise, outside Ultimate, the fee is pricePercents of the
            // money, truncated; for example money 2000 at 25 leaves 1500.
            if (locationsList[locationIndex].Endless)
            {
                PlayerPrefs.SetInt("Endless", 1);
            }
            else if (FileBasedPrefs.GetInt("Ultimate", 0) != 1)
            {
                PlayerPrefs.SetInt("Endless", 0);


                FileBasedPrefs.SetInt("money",
      FileBasedPrefs.GetInt("money", 0) - (int)(FileBasedPrefs.GetInt("money", 0) * locationsList[locationIndex].pricePercents / 100f));

            }

            // In Ultimate mode with a saved deep floor, no fee is taken here, because
            // ButtonStartDeep calls ButContinue, which charges it once.
            if (FileBasedPrefs.GetInt("Ultimate", 0) == 1 && PlayerPrefs.GetInt("oldCurDeep") > 0)
            {

                StartCoroutine(StartDeepAfterFade(PlayerPrefs.GetInt("oldCurDeep")));
                // Both restart paths return, so none of the UI setup below runs.
                return;
            }


            SceneManager.LoadScene("floor_" + locationsList[locationIndex].location.ToString());
            return;
        }

        // Clears the saved deep floor, so a later restart only resumes a deep run started by
        // ButtonStartDeep after this point.
        PlayerPrefs.SetInt("oldCurDeep", 0);

        if (skipIfCatacombsOnly)
        {

        if (FileBasedPrefs.GetInt("catacombsBoss", 0) == 0)
        {
            if (FileBasedPrefs.GetInt("cryptEndless", 0) == 0)
            {
                // Awake does not return after this load, so the UI setup below still runs in this
                // scene.
                FileBasedPrefs.SetString("locationStringBckp", "floor_catacombs");
                    SceneManager.LoadScene("floor_catacombs");
                }

            }
        }


        PlayerPrefs.SetInt("Endless", 0);

        // Translation comes first so that DrawDetails reads text in the right language.
        // UpdateWorld must run before the counter text, because it computes count.
        UpdateTranslation();
        UpdateWorld();
        DrawDetails();
        WarningGo.SetActive(false);
        SFX = FindObjectOfType<SFXController>();

        TutButton.SetActive(false);
        TutorialWarning.SetActive(false);

        // The last location is left out of both numbers: count skips the final index and the total
        // is worldButtons.Length minus 1. With 8 buttons and locations 0, 1, 2 and 7 opened, the
        // text reads 3 out of 7.
        locationsCounter.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_locationsAll") + " "
            + count + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("_outOf") + " " + (worldButtons.Length - 1);

        but_rating.GetComponentInChildren<Text>(true).text = FileBasedPrefs.GetInt("lang", 0) == 1 ? "РЕЙТИНГ" : "RATING";
    }

    void Update()
    {
        // Only one panel takes input per frame, in priority order: the fee warning, then the help
        // box, then the map.
        if (WarningGo.activeInHierarchy)
        {

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ButBackWarning();
            }

            if (KeyBinding.GetButtonUp_B(false) && GameObject.Find("ButtonCancel").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
            {
                ButBackWarning();
            }

            if (KeyBinding.GetButtonUp_A() && GameObject.Find("ButtonContinue").GetComponent<Button>().interactable)
            {
                ButContinue();
            }
        }
        else if (Help.Instance.TextBox.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || (KeyBinding.GetButtonUp_B(false) && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD))
            {
                Help.Instance.HelpClose();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ButBack();
            }

            // On Escape, ButBack runs twice in the same frame. The first call clears ButtonBack's
            // interactable flag, so the second call does nothing.
            if (Input.GetKeyDown(KeyCode.Escape) || (KeyBinding.GetButtonUp_B(false) && GameObject.Find("ButtonBack").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD))
            {
                ButBack();
            }

            // The Pause button starts the selected location, and only with gamepad input.
            if (KeyBinding.GetButtonDown((int)AllButtons.Pause, true) && GameObject.Find("ButtonNext").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
            {
                ButStartGame();
            }

        }
    }

    public void GamepadSelectLocation(float yPos)
    {
        // StopAllCoroutines ends any earlier scroll, so only one lerp runs. Dividing by 10 maps a
        // location position to the 0..1 scrollbar range (clamped to it), so 4 gives 0.4.
        StopAllCoroutines();
        StartCoroutine(VerticalLerp(Mathf.Clamp01(yPos/ 10.0f))); //at start, index0 = 0, end index_n = 1
    }

    IEnumerator VerticalLerp(float yPos)
    {
        // Each frame moves 5 times deltaTime of the remaining gap and stops once within 0.001; at
        // 60 fps that is about 8% per frame.
        while (Mathf.Abs(VerticalMap.value - yPos) > 0.001f)
        {
            VerticalMap.value = Mathf.Lerp(VerticalMap.value, yPos, 5f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    void DrawDetails()
    {
        // Values under 10 skip the "0,0" pattern because it pads to two digits, turning 5 into
        // "05"; 12345 becomes "12,345" with the current culture's separator.
        maxCoins.text = FileBasedPrefs.GetInt("money", 0) < 10 ? FileBasedPrefs.GetInt("money", 0).ToString()
            : string.Format("{0:0,0}", FileBasedPrefs.GetInt("money", 0));
        maxGems.text = FileBasedPrefs.GetInt("gems", 0) < 10 ? FileBasedPrefs.GetInt("gems", 0).ToString()
            : string.Format("{0:0,0}", FileBasedPrefs.GetInt("gems", 0));

        Icon.sprite = locationsList[locationIndex].icon;
        locationTitle.text = locationsList[locationIndex].Name;
        // A saved boss value above 1 adds a level suffix to the title; a stored 3 appends
        // BossAI.LvlStr(2).
        if (locationsList[locationIndex].BossArena && FileBasedPrefs.GetInt(locationsList[locationIndex].bossCustomString, 0) > 1)
        {
            locationTitle.text += BossAI.LvlStr(FileBasedPrefs.GetInt(locationsList[locationIndex].bossCustomString, 0) - 1);
        }
        locationDesc.text = locationsList[locationIndex].Description;
        locationPrice.text = locationsList[locationIndex].Price;

        Icon2.sprite = locationsList[locationIndex].icon;
        // Floors cleaned are read from the key made of the location name followed by "Endless".
        locationTitle2.text = locationsList[locationIndex].Name + "\n(" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + FileBasedPrefs.GetInt(locationsList[locationIndex].location.ToString() + "Endless", 0) + ")";

        FindObjectOfType<EventSystem>().SetSelectedGameObject(locationsList[locationIndex].gameObject);

        // The rating button appears only for endless locations, and ShowLocationRating passes
        // their index to SteamLeaderboards.UpdateScore.
        but_rating.SetActive(locationsList[locationIndex].Endless);
    }

    public void ShowLocationRating()
    {
        SteamLeaderboards.UpdateScore(locationIndex);
    }

    public void HideLocationRation()
    {
        leadsGO.SetActive(false);
    }

    void UpdateWorld()
    {
        for (int i = 0; i < locationsList.Length; i++)
        {
            //update unlocks
            locationsList[i].Init();
            if (locationsList[i].Opened)
            {
                CreateChildImage(worldButtons[i].transform, locationsList[i].icon);
                if (i < locationsList.Length - 1)
                {
                    // Opened locations are counted except the last index, which matches the
                    // counter's total.
                    count += 1;
                }
            }
            else
            {

                locationsList[i].iconImage.gameObject.SetActive(false);
                worldButtons[i].gameObject.SetActive(false);
            }
        }
    }

    void CreateChildImage(Transform parent, Sprite icon)
    {
        if (icon == null)
        {
            // The icon is read from the LocationsClass on the button itself, so each world button
            // must carry one. A null sprite makes the image fully transparent.
            parent.GetComponent<LocationsClass>().iconImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            return;
        }
        else
        {
            if (parent.GetComponent<LocationsClass>().Opened)
            {
                // Opened locations get their sprite, tinted 80% grey.
                parent.GetComponent<LocationsClass>().iconImage.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
                parent.GetComponent<LocationsClass>().iconImage.sprite = icon;
            }
        }
    }

    void UpdateTranslation()
    {
        var lang = FileBasedPrefs.GetInt("lang", 0);
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(lang == 0 ? "en-US" : "ru-RU");

        // FindObjectsOfType skips inactive objects, so only active Text whose GameObject name is a
        // localization key gets retranslated.
        Text[] texts = GameObject.FindObjectsOfType<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            if (SmartLocalization.LanguageManager.Instance.HasKey(texts[i].name))
            {
                texts[i].text = SmartLocalization.LanguageManager.Instance.GetTextValue(texts[i].name);
            }
        }
    }

    public void ButtonLocation(int index)
    {
        locationIndex = index;
        DrawDetails();
        // Reselects the current tab so it redraws for the new location.
        FindObjectOfType<WorldMap_Tabs>().SelectTab((int)FindObjectOfType<WorldMap_Tabs>()._tab);
        if (SFX)
        {
            SFX.PlaySFX(ClickSFX, SFX.transform.position);
        }
    }

    public void ButStartGame()
	{
		// The fee is the truncated pricePercents share of the money. Money 2000 at 20 gives 400,
		// below 500, so the run starts directly; money 3000 gives 600, so the warning opens.
		if ((int)(FileBasedPrefs.GetInt("money", 0) *
		locationsList[locationIndex].pricePercents / 100f)
		< 500 || locationsList[locationIndex].Endless)
		{
			ButContinue ();
			return;
		} else {
			WarningGo.SetActive (true);
			WarningGo.GetComponentInChildren<Text> ().text = 
				SmartLocalization.LanguageManager.Instance.GetTextValue("ui_worldWarn1") + " " + 
				((int)(FileBasedPrefs.GetInt("money", 0) *
					locationsList [locationIndex].pricePercents / 100f)).ToString () +
					" " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_worldWarn2");
		}
	}

	public void ButBackWarning ()
	{
		WarningGo.SetActive (false);
	}

	public void ButtonShowTutWarning()
	{
		TutorialWarning.SetActive (true);
	}

	public void ButtonSkipTutorial()
	{
		TutorialWarning.SetActive (false);
	}

	public void ButtonStartTutorial()
	{
		PlayerPrefs.SetInt("Endless", 0);
        Fading.LoadScene("_tutorial_light", false, true, true);
	}

	public void ButContinue ()
	{
        // Non-endless runs write no Endless flag here and rely on Awake having set it to 0.
        if (locationsList[locationIndex].Endless)
        {
            PlayerPrefs.SetInt("Endless", 1);
        }
        else
        {
            FileBasedPrefs.SetInt("money",
            FileBasedPrefs.GetInt("money", 0) - (int)(FileBasedPrefs.GetInt("money", 0) *
            locationsList[locationIndex].pricePercents / 100f));
        }

        FileBasedPrefs.SetInt("CurLocation", locationIndex);
		// ButtonNext must exist in the scene or this line throws. Disabling it and ButtonContinue
		// blocks a second start during the fade.
		GameObject.Find("ButtonNext").GetComponent<Button> ().interactable = false;

		if (GameObject.Find ("ButtonContinue")) {
			GameObject.Find ("ButtonContinue").GetComponent<Button> ().interactable = false;
		}

		// Keeps the scene name as a backup; the catacombs redirect in Awake writes the same key.
		FileBasedPrefs.SetString("locationStringBckp", "floor_" + locationsList[locationIndex].location.ToString());

		Fading.LoadScene("floor_" + locationsList[locationIndex].location.ToString(), false, true, true);
		
		if (SFX) {
			SFX.PlaySFX(ClickSFX, SFX.transform.position);
		}
	}

	public void ButBack ()
	{
		// The interactable check and its reset make a repeated press do nothing.
		if (GameObject.Find ("ButtonBack").GetComponent<Button> ().interactable)
        {
            FileBasedPrefs.SetInt("CurLocation", locationIndex);

            GameObject.Find ("ButtonBack").GetComponent<Button> ().interactable = false;
			Fading.LoadScene ("characters", false, false, true);
			if (SFX) {
				SFX.PlaySFX (ClickSFX, SFX.transform.position);
			}
		}
	}

    // Waits a frame so Fading.Start has begun the scene's fade, which the load then stops.
    IEnumerator StartDeepAfterFade(int floor)
    {
        yield return null;
        ButtonStartDeep(floor);
    }

    public void ButtonStartDeep(int floor)
    {
        // Saving the floor as oldCurDeep lets a later Awake with "reloadDung" in Ultimate mode
        // return to it.
        PlayerPrefs.SetInt("oldCurDeep", floor);
        PlayerPrefs.SetInt("curDeep", floor);
        ButContinue();
    }
}
