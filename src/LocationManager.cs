/*
 * Base for per-scene managers; the default player-spawn hook does nothing.
 */
using UnityEngine;

public class LocationManager : MonoBehaviour
{
    public virtual void OnPlayerInstanced(GameObject Player)
    {

    }
}
