/*
 * Makes a UI element draggable and keeps its position in PlayerPrefs under id + "_x" and id +
 * "_y", in 1280x800 reference units. OnEnable and Reset convert stored units to pixels with the
 * "set_resX"/"set_resY" resolution, which defaults to the monitor's current resolution. The clamp
 * bounds scale with the monitor resolution. OnDrag does the reverse conversion as the element is
 * dragged, and only when moveUI is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UI_move : MonoBehaviour, IDragHandler
{
	public string id = "butt_";
	public Vector2 defaultPosition;

	public Vector2 clampPositionMin;
	public Vector2 clampPositionMax;

    public bool moveUI;

	public void OnEnable()
	{
		Vector2Int screenResDef = new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);
		Vector2Int screenResSet = new Vector2Int(PlayerPrefs.GetInt("set_resX", screenResDef.x), PlayerPrefs.GetInt("set_resY", screenResDef.y));

		// Example: a stored x of 640 with set_resX 1920 gives 960 pixels, clamped to
		// clampPositionMin.x and clampPositionMax.x scaled by the monitor width over 1280.
		GetComponent<RectTransform>().position = new Vector2(Mathf.Clamp(screenResSet.x * PlayerPrefs.GetFloat(id + "_x", defaultPosition.x) / 1280f, clampPositionMin.x * screenResDef.x / 1280f, clampPositionMax.x * screenResDef.x / 1280f),
															Mathf.Clamp(screenResSet.y * PlayerPrefs.GetFloat(id + "_y", defaultPosition.y) / 800f,   clampPositionMin.y * screenResDef.y / 800f,  clampPositionMax.y * screenResDef.y / 800f));
	}
	public void Reset()
	{
        GetComponent<RectTransform>().position = new Vector2(PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width) * defaultPosition.x / 1280f, PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height) * defaultPosition.y / 800f);
        // The write-back stores defaultPosition again. For example, default x 100 at width 1920
        // places the element at 150, and 150/1920*1280 saves 100.
        PlayerPrefs.SetFloat(id + "_x", (GetComponent<RectTransform>().position.x / PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width)) * 1280f);
        PlayerPrefs.SetFloat(id + "_y", (GetComponent<RectTransform>().position.y / PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height)) * 800f);
    }

    public virtual void OnDrag(PointerEventData eventData)
	{
        if (moveUI)
        {
            // Clamps the pointer position to bounds scaled from 1280x800 to the current
            // resolution, then saves the result in reference units of the saved resolution, as
            // OnEnable and Reset read them.
            GetComponent<RectTransform>().position = new Vector2(Mathf.Clamp(eventData.position.x, clampPositionMin.x * Screen.currentResolution.width / 1280f, clampPositionMax.x * Screen.currentResolution.width / 1280f),
                                                                Mathf.Clamp(eventData.position.y, clampPositionMin.y * Screen.currentResolution.height / 800f, clampPositionMax.y * Screen.currentResolution.height / 800f));
            // Example: a drag to x 960 with set_resX 1920 saves 640.
            PlayerPrefs.SetFloat(id + "_x", (GetComponent<RectTransform>().position.x / PlayerPrefs.GetInt("set_resX", Screen.currentResolution.width)) * 1280f);
            PlayerPrefs.SetFloat(id + "_y", (GetComponent<RectTransform>().position.y / PlayerPrefs.GetInt("set_resY", Screen.currentResolution.height)) * 800f);
        }
	}
}
