/// <summary>
/// Three wizard speed skills, valued 0 to 2 in declared order.
/// </summary>
public enum WizardSkillsSpeed
{
    speedWizNoAditional,
    speedWizLightball,
    speedWizLightblade
}
