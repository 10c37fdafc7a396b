/*
 * Shows or hides this object's Image, or its Text if it has no Image, according to whether the
 * saved "input" preference equals 2. OnEnable reads that preference into show and applies it at
 * once. FixedUpdate then reapplies the same state every 0.5 to 1.5 seconds. When deactive is true,
 * the result is inverted, so the graphic is hidden while show is true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ActiveIfGamepad : MonoBehaviour
{

    public bool deactive;
    public bool show;
    private Image image;
    private Text text;
    /// <summary>
    /// This is the next Time.time at which FixedUpdate re-checks. It starts at zero, so the first
    /// FixedUpdate always applies the state.
    /// </summary>
    private float time;
    private float time_delay;


    public void OnEnable()
    {
       show = PlayerPrefs.GetInt ("input") == 2;
		image = GetComponent<Image> ();
		// The delay is randomised once per enable.
		time_delay = UnityEngine.Random.Range (0.5f, 1.5f);
		if (image) {
			if (show && image.enabled == deactive) {
				image.enabled = !deactive;
			} else if (!show && image.enabled != deactive) {
				image.enabled = deactive;
			}
		} else if (GetComponent<Text> ()) {
			text = GetComponent<Text> ();
			if (show && text.enabled == deactive) {
				text.enabled = !deactive;
			} else if (!show && text.enabled != deactive) {
				text.enabled = deactive;
			}
		}
    }

	void FixedUpdate() {
		if (Time.time > time) {
			if (image) {
				if (show && image.enabled == deactive) {
					image.enabled = !deactive;
				} else if (!show && image.enabled != deactive) {
					image.enabled = deactive;
				}
			} else if (text) {
				if (show && text.enabled == deactive) {
					text.enabled = !deactive;
				} else if (!show && text.enabled != deactive) {
					text.enabled = deactive;
				}
			}
            // Rescheduling only after a check makes the re-check happen at most once per
            // time_delay.
            time = Time.time + time_delay;
        }
    }
}
