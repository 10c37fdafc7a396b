/*
 * Deactivates its GameObject each time it is enabled, unless Windows is ticked.
 */
using UnityEngine;

public class PlatformTool : MonoBehaviour
{
    public bool Windows;
    public bool Android;
    public bool iOS;

    // Use this for initialization
    void OnEnable()
    {
        if (!Windows){
            gameObject.SetActive(false);
            }
        }
}
