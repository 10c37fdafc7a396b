/*
 * Asset data for one passive skill: an enum kind, Russian and English titles, three description
 * texts per language, an icon and a level. It is created from the Skills menu in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Passive Skill", menuName = "Skills/Passive Skill")]
public class PassiveSkill : ScriptableObject
{
    
    public enum Types
    {
        BloodOfHero,
        Alchemist,
        Miner,
        DefenceAfterStart,
       
    }
    public Types type;

    public string Title_RU;
    public string Title_EN;

    [Space, TextArea(2, 5)]
    public string Descr_RU1;
    [Space, TextArea(2, 5)]
    public string Descr_RU2;
    [Space, TextArea(2, 5)]
    public string Descr_RU3;
    [Space, TextArea(2, 5)]
    public string Descr_EN1;
    [Space, TextArea(2, 5)]
    public string Descr_EN2;
    [Space, TextArea(2, 5)]
    public string Descr_EN3;

    [Space]
    public Sprite icon;
    public int lvl;
}
