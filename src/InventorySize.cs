// The value is the number of inventory cells (Character casts it to int).
public enum InventorySize
{
    small = 12,
    middle = 16,
    large = 20,
    veryLarge = 24,
    giant = 28
}
