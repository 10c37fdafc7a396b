/*
 * Each time the object is enabled, switches its SFLight on or off to match the vid_otherLight
 * toggle in SettingsManager.
 */
using UnityEngine;

[RequireComponent(typeof(SFLight))]
public class OtherLight_OnEnable : MonoBehaviour {

	SFLight _light = null;

	void OnEnable () {
        if (!_light) _light = GetComponent<SFLight>();
        if (_light && SettingsManager.Instance) { 
	    _light.enabled = SettingsManager.Instance.vid_otherLight.isOn;
	    }
	
	}
}
