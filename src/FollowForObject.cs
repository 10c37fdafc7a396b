using UnityEngine;

/*
 * animation effect 플레이어 따라다니는거
 */
public class FollowForObject : MonoBehaviour//붙은 OBJECT locatoin을 따라 간다.
{
    public Transform target;
    public bool destroyWithoutTarget = true;
    public bool destroyRoot = true;

    private Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Also true once the target object is destroyed, through Unity's null comparison.
        if(target == null)
        {
            if(destroyWithoutTarget)
            {
                // destroyRoot removes the whole hierarchy from the top parent down.
                Destroy(destroyRoot ? myTransform.root.gameObject : gameObject);
            }
            return;
        }
        myTransform.position = target.position;
    }
}
