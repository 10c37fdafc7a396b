// One per PlayerAction, in the order PlayerActions creates them; names are the "key_" labels.
public enum AllButtons
{
    Confirm,
    Cancel,
    NextSlot,
    PrevSlot,
    UseItem,
    NextRightMenu,
    Attack_Spd,
    Attack_Str,
    Attack_Spec,
    Run,
    Pause,
    Inventory,
    GetTarget,
    Roll,
    MoveLeft,
    MoveRight,
    MoveUp,
    MoveDown
}
