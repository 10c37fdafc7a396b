/*
 * Destroys this object on Awake unless today's date falls inside the inclusive start-to-end
 * month/day window set in the inspector.
 */
using UnityEngine;
using System;

public class SeasonsObject : MonoBehaviour {
    [Header("START")]
    public int startMonth;
    public int startDay;
    [Header("END")]
    public int endMonth;
    public int endDay;

    public void Awake() {
        bool bool_enableCondition;

        if(startMonth<=endMonth) {
            bool_enableCondition =  //Cas sans passage annuel
                (DateTime.Now.Month > startMonth
                || (DateTime.Now.Month == startMonth && DateTime.Now.Day >= startDay))
                && (DateTime.Now.Month < endMonth
                || (DateTime.Now.Month == endMonth && (DateTime.Now.Day <= endDay)));
		} else {
            // A window such as December 20 to January 5 wraps past the year's end, so either side
            // is enough. January 3 passes through Month == endMonth and 3 <= 5.
            bool_enableCondition = //Cas avec passage annuel
                DateTime.Now.Month > startMonth
                || (DateTime.Now.Month == startMonth && DateTime.Now.Day >= startDay)
                || (DateTime.Now.Month < endMonth
                || (DateTime.Now.Month == endMonth && (DateTime.Now.Day <= endDay)));
		}

        if(!bool_enableCondition) { Destroy(gameObject);     }
    }
}
