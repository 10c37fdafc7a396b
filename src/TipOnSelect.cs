/*
 * Shows one shared tooltip for a UI element through TipsManager. The tooltip appears when the
 * element is selected, hovered or, if allowed, clicked, and hides on deselect, pointer exit or
 * disable. Each show path computes an anchor from the element's position (or customPosition),
 * offset by a fraction of its RectTransform size. It then passes the text for the current "lang"
 * preference (0 picks text_EN, any other value picks text_RU) and the layout flags. Every handler
 * checks TipsManager.Instance first, so nothing happens while no manager exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TipOnSelect : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler{

	public string text_RU;
	public string text_EN;
	/// <summary>
	/// Last computed anchor point; OnPointerClick reuses it without recomputing.
	/// </summary>
	Vector2 tempVector;
	
	public Transform customPosition;
	
	public bool left;
	public bool useBG;
	public bool canBeShowedByClick  = false;

	public Vector2 customSize = Vector2.zero;

	System.Collections.IEnumerator Start() 
	{
	    // Recomputes the anchor after 0.25 s of unscaled time, so the wait still ends while
	    // timeScale is 0; OnEnable has already computed it once before this.
	    yield return new WaitForSecondsRealtime(0.25f);
	    ResetTempVector();
	}

	void OnEnable()
	{
		ResetTempVector();
	}

	public void ResetTempVector()
	{
		// Example: a 200x60 rect with left set moves the anchor 40 right and 20 down from its
		// position; without left it moves 40 left instead.
		tempVector = customPosition != null ? customPosition.position : (Vector2)transform.position;
		if (left)
			tempVector.x += GetComponent<RectTransform>().sizeDelta.x/5f;
		else
			tempVector.x -= GetComponent<RectTransform>().sizeDelta.x/5f;

		tempVector.y -= GetComponent<RectTransform>().sizeDelta.y/3f;
	}

	public void OnSelect(BaseEventData eventData)
	{
		tempVector = customPosition != null ? customPosition.position : (Vector2)transform.position;
		if (left)
			tempVector.x += GetComponent<RectTransform>().sizeDelta.x/5f;
		else
			tempVector.x -= GetComponent<RectTransform>().sizeDelta.x/5f;

		tempVector.y -= GetComponent<RectTransform>().sizeDelta.y/3f;

		if (TipsManager.Instance)
			TipsManager.Instance.OnObjectSelected(tempVector, this, FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN : text_RU, left, useBG, customSize);
	}
	
	public void OnDeselect(BaseEventData eventData)
	{
		if (TipsManager.Instance)
			TipsManager.Instance.Disable();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (TipsManager.Instance)
		{
			// Acts as a toggle: a click shows the tip only if clicks are allowed and this element
			// is not already the one shown, and any other click hides it.
			if (canBeShowedByClick && TipsManager.Instance.currentSelected != this)
			{
				TipsManager.Instance.OnObjectSelected(tempVector, this, FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN : text_RU, left, useBG, customSize);
			} else
			{
				TipsManager.Instance.Disable();
				return;
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		tempVector = customPosition != null ? customPosition.position : (Vector2)transform.position;
		if (left)
			tempVector.x += GetComponent<RectTransform>().sizeDelta.x/5f;
		else
			tempVector.x -= GetComponent<RectTransform>().sizeDelta.x/5f;

		tempVector.y -= GetComponent<RectTransform>().sizeDelta.y/3f;

		if (TipsManager.Instance)
			TipsManager.Instance.OnObjectSelected(tempVector, this, FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN : text_RU, left, useBG, customSize);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (TipsManager.Instance)
			TipsManager.Instance.Disable();
	}

	void OnDisable()
	{
		// Hides the tip only when it still shows this element's text in the current language, so
		// disabling one element leaves another element's tip visible.
		if (TipsManager.Instance)
			if (TipsManager.Instance.tip.text == (FileBasedPrefs.GetInt("lang", 0) == 0 ? text_EN : text_RU))
				TipsManager.Instance.Disable();
	}
}
