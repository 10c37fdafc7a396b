/*
 * Picks a tile sprite from which of its four neighbours also carry this component. Awake registers
 * the tile in SpriteOverrideManager under its rounded position. The manager later calls Initialize
 * on every registered tile. Initialize looks up the keys one unit left, right, below and above,
 * then picks a random sprite from the array that matches that pattern.
 */
using UnityEngine;

public class SpriteOverride : MonoBehaviour {

    public Sprite[] defaults;


    public Sprite[] TopLeftSprites;
    public Sprite[] TopSprites;
    public Sprite[] TopRightSprites;

    public Sprite[] LeftSprites;

    public Sprite[] RightSprites;

    public Sprite[] DownLeftSprites;
    public Sprite[] DownSprites;
    public Sprite[] DownRightSprites;

    public Sprite[] SingleSprites;

    private void Awake()
    {
        // If the manager has not set Instance in its own Awake yet, Instance is taken from the
        // GameManager object, so GameManager.Instance must exist and carry that component.
        if (SpriteOverrideManager.Instance == null)
        {
            SpriteOverrideManager.Instance = GameManager.Instance.GetComponent<SpriteOverrideManager>();
        }

        SpriteOverrideManager.Instance.AddToDictionary(transform.position, GetComponent<SpriteOverride>());
    }

    public void Initialize()
    {
        // Uses the same RoundToFraction call with 0.5 as the manager's keys, so the neighbour
        // lookups below hit the same entries.
        Vector2 rPos = new Vector2(MercenaryController.RoundToFraction(transform.position.x, 0.5f), MercenaryController.RoundToFraction(transform.position.y, 0.5f));

        bool HasLeftOverride = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(rPos.x - 1, rPos.y));
		bool HasRightOverride = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(rPos.x + 1, rPos.y));
		// Up is the key at y - 1 and Down the one at y + 1.
		bool HasUpOverride = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(rPos.x, rPos.y - 1));
		bool HasDownOverride = SpriteOverrideManager.Instance.dictionary.ContainsKey(new Vector2(rPos.x, rPos.y + 1));

        // All four neighbours select defaults. Each branch picks a random entry and keeps the
        // current sprite when its array is empty.
        if (HasLeftOverride && HasRightOverride && HasUpOverride && HasDownOverride)
        {
			GetComponent<SpriteRenderer>().sprite = defaults.Length > 0 ? defaults[Random.Range(0, defaults.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
        else if (!HasLeftOverride && HasRightOverride && HasUpOverride && !HasDownOverride)
        {
            // For instance, right and Up present with left and Down missing gives TopLeftSprites.
            GetComponent<SpriteRenderer>().sprite = TopLeftSprites.Length > 0 ? TopLeftSprites[Random.Range(0, TopLeftSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
        else if (HasLeftOverride && HasRightOverride && HasUpOverride && !HasDownOverride)
        {
            GetComponent<SpriteRenderer>().sprite = TopSprites.Length > 0 ? TopSprites[Random.Range(0, TopSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
		else if (HasLeftOverride && !HasRightOverride && HasUpOverride && !HasDownOverride)
		{
			GetComponent<SpriteRenderer>().sprite = TopRightSprites.Length > 0 ? TopRightSprites[Random.Range(0, TopRightSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
        }
		else if (!HasLeftOverride && HasRightOverride && HasUpOverride && HasDownOverride)
		{
			GetComponent<SpriteRenderer>().sprite = LeftSprites.Length > 0 ? LeftSprites[Random.Range(0, LeftSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
		else if (HasLeftOverride && !HasRightOverride && HasUpOverride && HasDownOverride)
		{
			GetComponent<SpriteRenderer>().sprite = RightSprites.Length > 0 ? RightSprites[Random.Range(0, RightSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
		else if (!HasLeftOverride && HasRightOverride && !HasUpOverride && HasDownOverride)
		{
			GetComponent<SpriteRenderer>().sprite = DownLeftSprites.Length > 0 ? DownLeftSprites[Random.Range(0, DownLeftSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
		else if (HasLeftOverride && HasRightOverride && !HasUpOverride && HasDownOverride)
		{
			GetComponent<SpriteRenderer>().sprite = DownSprites.Length > 0 ? DownSprites[Random.Range(0, DownSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
		else if (HasLeftOverride && !HasRightOverride && !HasUpOverride && HasDownOverride)
		{
			GetComponent<SpriteRenderer>().sprite = DownRightSprites.Length > 0 ? DownRightSprites[Random.Range(0, DownRightSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
		else
        {
			// Every pattern not listed above lands here, such as a lone tile, a tile with one
			// neighbour, or one with only left and right neighbours.
			GetComponent <SpriteRenderer>().sprite = SingleSprites.Length > 0 ? SingleSprites[Random.Range(0, SingleSprites.Length)] : GetComponent<SpriteRenderer>().sprite;
		}
    }
}
