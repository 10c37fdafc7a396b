/*
 * Pans and zooms the minimap object. The mouse wheel zooms through MinimapController, while the
 * movement axes and pointer drags shift it, clamped to the borders read from its
 * FollowForCharacter.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MinimapMove : MonoBehaviour, IDragHandler
{
    private Vector2 minPosition;
    private Vector2 maxPosition;

    private Transform targetTransform;
    public float translateSpeed;

    private void OnEnable()
    {
        // MinimapController.Instance must exist when this is enabled. The borders are copied here,
        // so later changes to them are only seen on the next enable.
        targetTransform = MinimapController.Instance.transform;
        minPosition = MinimapController.Instance.GetComponent<FollowForCharacter>().minBorder;
        maxPosition = MinimapController.Instance.GetComponent<FollowForCharacter>().maxBorder;
    }

    private void Update()
    {
        // The wheel takes priority over the axes in the same frame. Axis movement is a fixed 0.3
        // units per frame and is not scaled by time.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            MinimapController.Instance.ButtonZoomIn();
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            MinimapController.Instance.ButtonZoomOut();
        }
        else if (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0)
        {
            Move(new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")) * 0.3f);
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        // The drag delta is negated so the view moves opposite to the pointer, making the map
        // follow the finger.
        Move(eventData.delta * -translateSpeed);
    }

    private void Move(Vector2 direction)
    {
        if (targetTransform)
        {
            // Translate moves in the object's own space. The clamp then keeps world x and y inside
            // the borders and leaves z unchanged.
            targetTransform.Translate(direction);
            targetTransform.position = new Vector3(Mathf.Clamp(targetTransform.position.x, minPosition.x, maxPosition.x), Mathf.Clamp(targetTransform.position.y, minPosition.y, maxPosition.y), targetTransform.position.z);
        }
    }

}
