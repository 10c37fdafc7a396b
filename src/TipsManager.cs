/*
 * Owns the single tooltip instance used by every TipOnSelect. The first TipsManager creates the
 * tooltip from a prefab under the canvas, remembers its default text size and registers itself as
 * Instance. Callers then position, fill and show it with OnObjectSelected and hide it with
 * Disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsManager : MonoBehaviour {

	public GameObject tipPrefab;
	public Transform canvasTransform;
	public Image tipBG;
	public Text tip;
	public static TipsManager Instance;

	/// <summary>
	/// The element whose tip is showing, or null once Disable runs; TipOnSelect reads it to make
	/// clicks toggle.
	/// </summary>
	public TipOnSelect currentSelected = null;

	Vector2 defaultSize;

	void Awake () {
		if (Instance == null)
		{
			tipBG = Instantiate(tipPrefab, canvasTransform).GetComponent<Image>();

			tip = tipBG.GetComponentInChildren<Text>();
			defaultSize = tip.rectTransform.sizeDelta;

			Disable();
			Instance = this;
		} else
			Destroy(this);
	}
	
	public void OnObjectSelected(Vector2 position, TipOnSelect tipObject, string tipText, bool left, bool showBG, Vector2 customSize)
	{
		tipBG.enabled = showBG;
		tip.text = tipText;
		tipBG.transform.position = position;
		// The anchor is the tip's top corner. When left is false the pivot is top-left, so the tip
		// extends rightwards; when left is true the pivot is top-right, so it extends leftwards.
		if (!left)
		{
			tip.alignment = TextAnchor.UpperLeft;
			tipBG.rectTransform.pivot = new Vector2(0, 1);
		} else
		{
			tip.alignment = TextAnchor.UpperRight;
			tipBG.rectTransform.pivot = new Vector2(1, 1);
		}

		tipBG.gameObject.SetActive(true);
		// Each axis of zero falls back on its own to the prefab's size; for example customSize
		// (300,0) gives width 300 and the default height.
		tip.rectTransform.sizeDelta = new Vector2(customSize.x != 0 ? customSize.x: defaultSize.x, customSize.y != 0 ? customSize.y : defaultSize.y);
		
		if (tipObject)
		{
			currentSelected = tipObject;
		}
	}

	public void Disable()
	{
		currentSelected = null;
		tipBG.gameObject.SetActive(false);
	}
}
