using UnityEngine;

// One class skill. Its level is kept in the prefs key "skill_" + nameID, the same keys
// Controller.LoadPrefs reads; a class's default skill starts at level 1, the others at 0.
public class SO_Skill : ScriptableObject
{
    public string Name;
    public string nameID;
    public string UpgrageClear;
    public Sprite icon;
    public CharacterClasses defaultClass;
    // Value of the skill in its class's skill enum (e.g. ArcherSkillsSpecial).
    public int enumIndex;
    public bool _default;
    public int lvl;

    public static void CopySkill(SO_Skill source, out SO_Skill copy)
    {
        copy = CreateInstance<SO_Skill>();
        copy.Name = source.Name;
        copy.nameID = source.nameID;
        copy.UpgrageClear = source.UpgrageClear;
        copy.icon = source.icon;
        copy.defaultClass = source.defaultClass;
        copy.enumIndex = source.enumIndex;
        copy._default = source._default;
        copy.lvl = source.lvl;
    }

    public void ReloadSkill()
    {
        lvl = FileBasedPrefs.GetInt("skill_" + nameID, _default ? 1 : 0);
    }

    public void SaveSkill()
    {
        FileBasedPrefs.SetInt("skill_" + nameID, lvl);
    }
}
