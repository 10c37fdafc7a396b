/*
 * Keeps this object active only from October 1 through November 1.
 */
using UnityEngine;
using System;

public class TempXP_Bonus : MonoBehaviour {
    void Awake() {
        gameObject.SetActive(DateTime.Now.Month == 10 || (DateTime.Now.Month == 11 && DateTime.Now.Day <= 1)); 
	}
}
