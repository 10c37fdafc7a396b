/*
 * Holds a UI slot's icon, cooldown image, count text and button. Update searches for a Character
 * each frame until one is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsableSlot : MonoBehaviour
{
    public Image icon;
    public Image cd;
    public Text countText;
    public Button SlotBtn;

    private float curCD;
    private ItemUsable curItem;

    private Character character;

    void Update()
    {
        if (character == null) character = FindObjectOfType<Character>();
    }

}
