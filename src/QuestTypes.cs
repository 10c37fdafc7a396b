// Daily quest IDs store (int)QType, and QuestButton.defaultIcons follows this order.
public enum QuestTypes
{
    KILLING_MONSTERS,
    KILLING_MONSTERS_CLASS,
    FIND_ITEM,
    MOVE_TO_FLOOR,
    TELL_WITH_NPC
}
