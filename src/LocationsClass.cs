/*
 * Describes one selectable location: its localized name, description and price label, whether it
 * is unlocked, and a record label built in Init. Unlock and record values come from FileBasedPrefs
 * keys built from the location name, with an "Endless" suffix for endless mode or a custom key for
 * boss arenas. The record label exists only after Init has run.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LocationsClass : MonoBehaviour
{
	public Locations location;

	public Sprite icon;

	public int pricePercents;

	public bool Endless;

	public bool BossArena;

	public string bossCustomString;

	public Image iconImage;

	public Transform textRoot;

	public GameObject textObj;

	private Text myText;

	public string Name => LanguageManager.Instance.GetTextValue("locations_" + location);

	public string Description => LanguageManager.Instance.GetTextValue("locations_dsc_" + location);

	public void Init()
	{
		// With the "Ultimate" pref at 1 the discount is zeroed, so Price shows the justDungeon
		// text for non-boss locations.
		if (FileBasedPrefs.GetInt("Ultimate") == 1)
			pricePercents = 0;
		if (Opened && (Endless || BossArena))
		{
			myText = Instantiate(textObj, transform).GetComponent<Text>();
			// The label is spawned under this object at the template's local offset, then moved
			// under textRoot keeping its world position.
			myText.transform.localPosition = textObj.transform.localPosition;
			myText.transform.SetParent(textRoot);
			if (BossArena)
				print(bossCustomString + ": " + FileBasedPrefs.GetInt(bossCustomString));
			if (Endless && FileBasedPrefs.GetInt(location + "Endless") != 0)
			{
				myText.text = FileBasedPrefs.GetInt(location + "Endless").ToString();
			}
			else if (BossArena && FileBasedPrefs.GetInt(bossCustomString) != 0)
			{
				// The stored value is one above the shown level: a stored 4 shows 3, while a
				// stored 2 or 3 gives level 1 or 2 and shows blank.
				int bossLevel = FileBasedPrefs.GetInt(bossCustomString) - 1;
				if (bossLevel > 1)
					myText.text = bossLevel.ToString();
				else
					myText.text = "";
			}
			else
			{
				myText.text = "";
			}
		}
		// Any child label whose object name is a localization key gets that key's text.
		foreach (Text label in GetComponentsInChildren<Text>())
		{
			if (LanguageManager.Instance.HasKey(label.name))
			{
				label.text = LanguageManager.Instance.GetTextValue(label.name);
			}
		}
	}

	public string Price
	{
		get
		{
			if (Endless)
				return LanguageManager.Instance.GetTextValue("ui_Endless");
			if (pricePercents > 0)
				return "-" + pricePercents + "% " + LanguageManager.Instance.GetTextValue("ui_coins");
			if (FileBasedPrefs.GetInt("Ultimate") == 1 && !BossArena)
				return LanguageManager.Instance.GetTextValue("ui_justDungeon");
			return "";
		}
	}

	public bool Opened
	{
		get
		{
			if (Endless)
				return FileBasedPrefs.GetInt(location + "Endless") >= 1;
			return FileBasedPrefs.GetInt(location.ToString()) >= 1;
		}
	}
}
