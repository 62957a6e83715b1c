/// <summary>
/// Purchase kinds numbered 0 to 8; Gold1 to Gold6 take values 3 through 8.
/// </summary>
public enum PurchasedItemType
{
    Potion,
    Booster,
    Lifes,
    Gold1, Gold2, Gold3, Gold4, Gold5, Gold6
}
