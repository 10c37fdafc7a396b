using UnityEngine;

public class TrapEnableDisable : MonoBehaviour
{

    public float timeEnabled;
    public float timeDisabled;

    private float time;
    public GameObject ActivatedGo;

    void OnEnable()
    {
        // The schedule starts from the moment the trap is spawned or enabled.
        time = Time.time;
    }

    void FixedUpdate()
    {
        if(Time.time > time)
        {
            // Flips the state, then waits for the duration of the new state. Adding to time rather
            // than resetting it keeps the schedule from drifting.
            ActivatedGo.SetActive(!ActivatedGo.activeInHierarchy);
            time += ActivatedGo.activeInHierarchy ? timeEnabled : timeDisabled;
        }
    }
}
