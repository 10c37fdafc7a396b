/*
 * Animates a collected coin or gem icon across the UI toward targetPosition and credits its value
 * when the icon is destroyed. Initialize, called after targetPosition is set, picks the first
 * direction, shows a "+value" popup (yellow for coins, green otherwise) and plays a random spawn
 * clip. Update then moves the icon until it arrives. OnDestroy adds the value to the saved money
 * or gems count, refreshes the money text and triggers the counter's Up animation, but only when
 * active is set.
 */
using UnityEngine;

public class BaseCoinsUpper : MonoBehaviour
{
	public int value = 1;
	public AudioClip goldSFX;
	public AudioClip[] goldSpawn;
	private SFXController SFX;
	private Animator anim;

	public Vector2 targetPosition;
	private PopupTextManager Popup;
	private RectTransform rect;
	private Vector2 direction;

	public MoneyType type;

	public bool active;


	void Awake()
	{
		// Animator of the counter tagged coins or gems; any type other than coins uses gems.
		if(type == MoneyType.coins) {
			anim = GameObject.FindGameObjectWithTag("coins").GetComponent<Animator>();
		}
		else {
			anim = GameObject.FindGameObjectWithTag("gems").GetComponent<Animator>();
		}
		SFX = FindObjectOfType<SFXController>();
		Popup = FindObjectOfType<PopupTextManager>();
		rect = GetComponent<RectTransform>();
	}

	public void Initialize()
	{
		direction = (targetPosition - (Vector2)rect.localPosition).normalized;

		if(type == MoneyType.coins) {
			Popup.CreatePopupText(rect.position, "+" + value, Color.yellow, Random.Range(0.8f, 1.2f));
		}
		else {
			Popup.CreatePopupText(rect.position, "+" + value, Color.green, Random.Range(0.8f, 1.2f));
		}

		if (SFX && goldSpawn.Length>0)
		{
			SFX.PlaySFX(goldSpawn[Random.Range(0, goldSpawn.Length)], SFX.transform.position);
		}
	}

	void Update()
	{
		// direction stays zero until Initialize runs, so the icon waits in place; after that it
		// moves 25 units per frame, whatever the frame time.
		if (direction != Vector2.zero)
		{
			direction = (targetPosition - (Vector2)rect.localPosition).normalized;
			rect.Translate(direction * 25);
			// Arrival means under 200 squared units, about 14.1 units.
			if ((targetPosition - (Vector2)rect.localPosition).sqrMagnitude < 200)
			{
				Destr();
			}
		}
	}

	public void Destr()
	{
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if(active) {
			if (type == MoneyType.coins)
			{
				FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) + value);
			}
			else
			{
				FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + value);
			}
			BaseManager.Instance.UpdateMoneyText();

			anim.SetTrigger("Up");
			if (SFX)
			{
				SFX.PlaySFX(goldSFX, SFX.transform.position);
			}
		}
		
	}
}
