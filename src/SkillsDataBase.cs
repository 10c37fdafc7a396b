using UnityEngine;

// The "SkillsDB" resource: nine skills per class, speed 0-2, strength 3-5, special 6-8, each
// group in the order of its skill enum.
public class SkillsDataBase : MonoBehaviour
{
    public SO_Skill[] WarriorSkills;
    public SO_Skill[] ArcherSkills;
    public SO_Skill[] WizardSkills;
    public SO_Skill[] HunterSkills;
    public SO_Skill[] BerserkerSkills;
    public SO_Skill[] NecromancerSkills;
}
