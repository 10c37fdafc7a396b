/*
 * Sets the attached Text from one of two inspector strings, based on the saved "lang" pref: 0
 * picks English and any other value picks Russian.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SimpleTextLanguage : MonoBehaviour
{
    [TextArea(2,6)]
    public string txt_RU;
    [TextArea(2, 6)]
    public string txt_EN;

    void OnEnable()
    {
        // An empty Russian string is filled from the Text's current content, so the scene text
        // acts as the Russian default.
        if (string.IsNullOrEmpty(txt_RU) && !string.IsNullOrEmpty(gameObject.GetComponent<Text>().text))
        {
            txt_RU = gameObject.GetComponent<Text>().text;
        }

        if (!Application.isEditor || Application.isPlaying) // если работаем в просмотрщике, то не делаем изменения
        {
            ChangeLanguage();
        }
    }
    public void ChangeLanguage()
    {
        gameObject.GetComponent<Text>().text = FileBasedPrefs.GetInt("lang") == 0 ? txt_EN : txt_RU;
    }
}
