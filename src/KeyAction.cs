// Indexes into KeyBinding.Instance.playerActions.Actions, in the order PlayerActions creates them.
public static class KeyAction
{
    public const int UseBuffs = 2;
    public const int UseMP = 3;
    public const int UseHP = 4;
    public const int SystemScr = 5;
    public const int AttackSpd = 6;
    public const int AttackStr = 7;
    public const int AttackSpec = 8;
    public const int SwitchTargets = 12;
    public const int Roll = 13;
}
