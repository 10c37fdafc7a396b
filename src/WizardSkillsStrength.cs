// Ordered by the skill levels wizStrAtck1 (control) and wizStrAtck2 (corpses); the shield copy
// has no level.
public enum WizardSkillsStrength
{
    strengthWizControl,
    strengthWizDeadExplosion,
    strengthWizCopyAttack
}
