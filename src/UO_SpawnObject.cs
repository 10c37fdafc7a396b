/*
 * Spawns a prefab over the Photon network at SpawnObjectPosition and, if it has an AIController,
 * registers it as a mob with the GameManager. Each spawn starts a cooldown of timeUseOffset
 * seconds during which enableOnUse is shown instead of disableOnUse. Condition and FixedUpdate
 * both swap them back once the cooldown ends.
 */
using UnityEngine;

public class UO_SpawnObject : IUO
{
    public GameObject[] SpawnedPrefabs;
    public Transform SpawnObjectPosition;
    public bool RandomObject;

    public GameObject disableOnUse;
    public GameObject enableOnUse;

    public float timeUseOffset;
    float _time;
    bool used;
    int index;

    public override bool Condition(Creature t)
    {
        if (used && Time.time > _time)
        {
            disableOnUse.SetActive(true);
            enableOnUse.SetActive(false);
            used = false;
        }

        return Time.time > _time && SpawnedPrefabs.Length != 0;
    }

    public override void OnUse()
    {
        disableOnUse.SetActive(false);
        enableOnUse.SetActive(true);

        OnUseRPC();
    }
    public void OnUseRPC()
    {
        // Resets an out-of-range index to 0. In sequential mode index is advanced before spawning,
        // so with three prefabs uses go 1, 2, 0, 1; with one prefab it always spawns element 0.
        if (index >= SpawnedPrefabs.Length) index = 0;
        if (SpawnedPrefabs.Length > 1)
        {
            if (RandomObject)
                index = Random.Range(0, SpawnedPrefabs.Length);
            else
            {
                index++;
                if (index >= SpawnedPrefabs.Length) index = 0;
            }
        }

        var go = Photon.Pun.PhotonNetwork.Instantiate(SpawnedPrefabs[index].name,
            SpawnObjectPosition.position, SpawnObjectPosition.rotation);
        if (go.GetComponent<AIController>())
            GameManager.Instance.AddMob(go.GetComponent<AIController>(), true);

        // The cooldown end time is kept in _time, and Condition returns false until Time.time
        // passes it.
        _time = Time.time + timeUseOffset;
        used = true;
    }
    private void FixedUpdate()
    {
        if (!disableOnUse.activeInHierarchy && Time.time > _time)
        {
            disableOnUse.SetActive(true);
            enableOnUse.SetActive(false);
        }
    }
}
