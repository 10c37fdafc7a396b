/*
 * Switches the world map between location, quests and endless tabs, colouring the tab buttons and
 * showing only the matching panel. The endless tab button appears only for locations flagged
 * Endless, and the next button is disabled on that tab. UpdateFloors unlocks the start-floor
 * buttons 5, 10, 25 and 50 against the best endless floor saved for the current location, and
 * greys all of them out with a note while the "Ultimate" value is 0. Every tab change rebuilds the
 * whole screen through UpdateScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMap_Tabs : MonoBehaviour {
	public tabs _tab;
	public GameObject LocationScreen;
	public GameObject QuestsScreen;
	public GameObject EndlessDescription;
	public GameObject but_next;
	public UnityEngine.UI.Button but5;
	public UnityEngine.UI.Button but10;
	public UnityEngine.UI.Button but25;
	public UnityEngine.UI.Button but50;
	public AudioClip SFX_click;
	public UnityEngine.UI.Button[] buttons;
	public Color but_normal;
	public Color but_pressed;
	public Color text_normal;
	public Color text_pressed;
	public Color but_en;
	public Color but_dis;
	/// <summary>
	/// Values double as indices into buttons: 0 location, 1 quests, 2 endless.
	/// </summary>
	public enum tabs
	{
		location,
		quests,
		endless
	}

	private WorldManager WM;

	private void Awake()
	{
		WM = Object.FindObjectOfType<WorldManager>();
		UpdateScreen();
	}

	public void SelectTab(int i)
	{
		// An index past the end, or a hidden tab button, falls back to location, e.g. 2 when the
		// endless button is hidden.
		if (i < buttons.Length && buttons[i].gameObject.activeInHierarchy)
		{
			_tab = (tabs)i;
		}
		else
		{
			_tab = tabs.location;
		}
		Debug.Log(i.ToString() + ": " + _tab);
		UpdateScreen();
		if (SFXController.Instance)
		{
			SFXController.Instance.PlaySFX(SFX_click);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Backspace))
		{
			Debug.Log(_tab);
			// From endless the next index is 3, which falls back to location when buttons holds
			// three entries.
			SelectTab((int)(_tab + 1));
		}
	}

	private void UpdateFloors()
	{
		// The key is the location name plus "Endless"; a saved best of 12 unlocks 5 and 10 but not
		// 25 or 50.
		but5.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 5;
		but5.GetComponentInChildren<UnityEngine.UI.Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_5");
		
		// An "Ultimate" value of 0 overrides the unlock above and replaces the label with a grey
		// version plus an explanation line.
		if (FileBasedPrefs.GetInt("Ultimate") == 0)
		{
			but5.interactable = false;
			but5.GetComponentInChildren<UnityEngine.UI.Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_5") + "</color>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}
		

		// Unlocked buttons use text_pressed for their text and locked ones text_normal.
		but5.GetComponentInChildren<UnityEngine.UI.Text>().color = (but5.interactable ? text_pressed : text_normal);
		but10.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 10;
		but10.GetComponentInChildren<UnityEngine.UI.Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_10");

		if (FileBasedPrefs.GetInt("Ultimate") == 0)
		{
			but10.interactable = false;
			but10.GetComponentInChildren<UnityEngine.UI.Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_10") + "</color>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}

		but10.GetComponentInChildren<UnityEngine.UI.Text>().color = (but10.interactable ? text_pressed : text_normal);
		but25.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 25;
		but25.GetComponentInChildren<UnityEngine.UI.Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_25");
	
		if (FileBasedPrefs.GetInt("Ultimate") == 0)
		{
			but25.interactable = false;
			but25.GetComponentInChildren<UnityEngine.UI.Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_25") + "</color>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}
		

		but25.GetComponentInChildren<UnityEngine.UI.Text>().color = (but25.interactable ? text_pressed : text_normal);
		but50.interactable = FileBasedPrefs.GetInt(WM.locationsList[WM.locationIndex].location.ToString() + "Endless") >= 50;
		but50.GetComponentInChildren<UnityEngine.UI.Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_50");
		
		if (FileBasedPrefs.GetInt("Ultimate") == 0)
		{
			but50.interactable = false;
			but50.GetComponentInChildren<UnityEngine.UI.Text>().text = "<color=Grey>" + SmartLocalization.LanguageManager.Instance.GetTextValue("floorStart_50") + "</color>\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate");
		}
		

		but50.GetComponentInChildren<UnityEngine.UI.Text>().color = (but50.interactable ? text_pressed : text_normal);
	}

	private void UpdateScreen()
	{
		// WM is looked up again when it is null or destroyed.
		if (!WM)
		{
			WM = Object.FindObjectOfType<WorldManager>();
		}
		// buttons[2] is the endless tab, so buttons needs at least three entries.
		buttons[2].gameObject.SetActive(WM.locationsList[WM.locationIndex].Endless);
		but_next.GetComponentInChildren<UnityEngine.UI.Button>().interactable = _tab != tabs.endless;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].GetComponent<Image>().color = ((i == (int)_tab) ? but_pressed : but_normal);
			// The true argument also finds Text on inactive children.
			buttons[i].GetComponentInChildren<UnityEngine.UI.Text>(true).color = ((i == (int)_tab) ? text_pressed : text_normal);
		}
		EndlessDescription.SetActive(_tab == tabs.endless);
		LocationScreen.SetActive(_tab == tabs.location);
		QuestsScreen.SetActive(_tab == tabs.quests);
		UpdateFloors();
	}
}
