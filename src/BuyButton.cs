/*
 * Holds references to one shop entry's texts, icons and effect transforms.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyButton : MonoBehaviour{

    public Text Title;
    public Text Description;
    public Text Price;
    public Text EquipState;
    public Image Icon;
    public Image GemsIcon;

    public Transform[] effects;

}
