/*
 * Shows a pop-up help box whose text comes from a Smart Localization key, playing a click sound
 * when Start found an SFXController. HelpShow pauses the game by setting Time.timeScale to zero
 * unless a connected GameManager exists. HelpClose hides the box through a PRUI_Controller child.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Help : MonoBehaviour
{
    public GameObject TextBox;
    public Text text;
    public AudioClip ClickSound;
    SFXController SFX;

    public static Help Instance;

    // Use this for initialization
    void Start ()
    {
        TextBox.SetActive(false);
        SFX = FindObjectOfType<SFXController>();
        Instance = this;
	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    public void HelpShow(string key)
    {
        if (SFX)
            SFX.PlaySFX(ClickSound, SFX.transform.position);
        TextBox.SetActive(true);
        // An empty key falls back to the player character's helpID.
        if (key == "" && FindObjectOfType<Character>())
            key = FindObjectOfType<Character>().helpID;
        // The key is a Smart Localization key, not display text.
        text.text = LanguageManager.Instance.GetTextValue(key);
        if (!GameManager.Instance || !GameManager.Instance.isConnected)
            Time.timeScale = 0;
    }

    public void HelpClose()
    {
        if (SFX)
            SFX.PlaySFX(ClickSound, SFX.transform.position);
        GetComponentInChildren<PRUI_Controller>().Hide();
    }
}
