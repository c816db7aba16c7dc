namespace AM.Interactives
{
    /// <summary>
    /// Key of InteractiveDescriptions: one value per described object. Scene data stores the value
    /// as an int, so new values go at the end.
    /// </summary>
    public enum InteractiveItem
    {
        None,
        Map,
        Ledger,
        Keycard,
        KeycardDoor,
        ScrewdriverDoor,
        Toolbox,
        Towel,
        ElevatorPanel,
        GovernorDoor,
        UmbilicalDoor,
        DeadHarold,
        BunkDrink,
        DrinkMixing,
        Bullet,
        PoolFilter,
        BoilerPanel,
        Handbag,
        Luggage,
        Package,
        Whiskey,
        Manuscript,
        Bucket,
        Keys
    }
}
