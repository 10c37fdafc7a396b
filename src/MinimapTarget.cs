/*
 * Decides at Start whether an object gets a minimap icon and how it is tinted, based on the saved
 * "bld_map" level (read with default 1 and raised to at least 1). Character, friendly and floor
 * targets always get an icon; enemies need level 2, with XP-based shading from level 4;
 * environment objects need level 3, with price-based shading from level 5. A non-white customColor
 * overrides any tint.
 */
using UnityEngine;

public class MinimapTarget : MonoBehaviour {

	public GameObject MinimapIcon;  // Provide an icon prefab here
	public enum MinimapTypes{ floor, environment, enemy, character, friendly };
	public MinimapTypes minimapType;
	private SpriteRenderer _minimapIcon;
	public float rotateOffset;
	public Color customColor = Color.white;
	void Start()
	{
		UpdateIcon();
	}

	void UpdateIcon()
	{
		int mapLevel = FileBasedPrefs.GetInt ("bld_map", 1);
		if (mapLevel < 1) {
			mapLevel = 1;
		}
		switch (minimapType) {
		case MinimapTypes.character:
		case MinimapTypes.friendly:
		case MinimapTypes.floor:
			CreateIcon ();
			break;
		case MinimapTypes.enemy:
			if (mapLevel >= 2) {
				CreateIcon ();
				_minimapIcon.color = minimapType == MinimapTypes.enemy ? Color.red : Color.magenta;
			}
			if (mapLevel >= 4 && GetComponentInChildren<Mob> ()) {
				if (GetComponentInChildren<Mob> ().mobPriority == Mob.MobPriority.normal) {
					// Example: a normal-priority mob with XP_price 70 gets red 0.3 + 0.5 = 0.8;
					// the ratio is clamped, so red never exceeds 1.3 before Color handling.
					_minimapIcon.color = new Color (0.3f + Mathf.Clamp01 (GetComponentInChildren<Mob> ().XP_price / 140f), 0, 0);
				} else {
					_minimapIcon.color = new Color (0.4f + Mathf.Clamp01 (GetComponentInChildren<Mob> ().XP_price / 100f), 0.2f, 0);
				}
			}
			break;
		case MinimapTypes.environment:
			if (mapLevel >= 3) {
				CreateIcon ();
			}
			if (mapLevel >= 5 && GetComponentInChildren<Container> ()) {
				_minimapIcon.color = new Color (0, 0.1f, Mathf.Clamp01 (GetComponentInChildren<Container> ().price / 1000f));
			}
			break;
		default:
			break;
		}
		// The icon may not exist (enemy or environment below its map level, or no prefab
		// assigned), so the override is only applied when one was created.
		if (_minimapIcon && customColor != Color.white) {
			_minimapIcon.color = customColor;
		}
	}

	void CreateIcon()
	{
		// Creates the icon at most once, as a child that follows this object, rotated by its z
		// angle minus rotateOffset.
		if (!_minimapIcon && MinimapIcon) {
			_minimapIcon = Instantiate (MinimapIcon, transform.position,
				Quaternion.Euler (0, 0, transform.rotation.eulerAngles.z - rotateOffset), transform).GetComponent<SpriteRenderer> ();
		}

	}
}
