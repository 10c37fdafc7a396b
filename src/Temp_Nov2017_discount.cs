/*
 * Keeps the object active only while CheckDiscountsWeek holds, which is November 1 to 6, 2019.
 */
using UnityEngine;
using System;

public class Temp_Nov2017_discount : MonoBehaviour {
    public static bool CheckDiscountsWeek() {
        return (DateTime.Now.Year == 2019 && DateTime.Now.Month == 11 && DateTime.Now.Day >= 1 && DateTime.Now.Day <= 6);
	}

    void OnEnable () {
        gameObject.SetActive(CheckDiscountsWeek());
    }
}
