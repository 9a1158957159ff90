namespace SyvoNo.Triglav
{
    /// <summary>
    /// Who opened the item info panel; it decides the panel's buttons and price.
    /// </summary>
    public enum ItemInfoRequestOwer
    {
        Inventory = 0,
        Trade,
        TreasuryBox,
        Shop,
        Storage,
        ToStorage,
    }
}
