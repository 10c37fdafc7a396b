/*
 * A widget for one companion. SetCreature binds the creature and sets the level and icon. Each
 * physics step then sets the two bars to HP_cur/HP_max and ST_cur/ST_max.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetUI_stats : MonoBehaviour
{
    public Image icon;

    public Image hp_bar;
    public Image mp_bar;
    public Text lvl;

    public Creature creature;

    public void SetCreature(Creature c, Sprite sprite)
    {
        creature = c;
        lvl.text = c.lvl.ToString();
        if(sprite != null)
        {
            icon.sprite = sprite;
        }
        else
        {
            // Without a sprite, the icon image is hidden.
            icon.enabled = false;
        }
    }

  
    private void FixedUpdate()
    {
        if(creature != null)
        {
            hp_bar.fillAmount = (creature.HP_cur / creature.HP_max);
            mp_bar.fillAmount = (creature.ST_cur / creature.ST_max);
        }
    }
}
