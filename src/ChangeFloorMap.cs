/*
 * When destroyed, writes OnDestroyType into the generated floor at its position, truncating
 * coordinates toward zero.
 */
using UnityEngine;

public class ChangeFloorMap : MonoBehaviour{

    public c.TileTypes OnDestroyType;

    private void OnDestroy() {
        if(Generation.Instance != null) {
            Generation.Instance.floor.SetTile((int)transform.position.x, (int)transform.position.y, OnDestroyType);
        }
    }
}
