/*
 * Unity component storing a path string and a flag that defaults to true.
 */
using UnityEngine;

/// <summary>
/// DisallowMultipleComponent lets each GameObject hold at most one of these.
/// </summary>
[System.Serializable]
[SerializeField]
[DisallowMultipleComponent]
public class SavingObject : MonoBehaviour
{
    
    public string path;
    public bool active = true;
    
}
