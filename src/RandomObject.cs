/*
 * On Awake, replaces itself with one weighted random pick from objects, spawned with its position,
 * rotation and parent, then destroys its own GameObject.
 */
using UnityEngine;

public class RandomObject : MonoBehaviour
{
    public WeightedRandom_GameObject[] objects;

    private void Awake()
    {
        Debug.Log("RandomObject: " + gameObject.name + " (count : " + objects.Length + ")");
        Instantiate(WeightedRandom_GameObject.GetRandomItem(objects).item, transform.position, transform.rotation, transform.parent);
        Destroy(gameObject);
    }
}
