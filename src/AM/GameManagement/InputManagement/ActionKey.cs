namespace AM.GameManagement.InputManagement
{
    /// <summary>
    /// The rebindable actions. ToString() names the saved settings keys and the keybind rows, so
    /// the spellings must not change.
    /// </summary>
    public enum ActionKey
    {
        Forward,
        Back,
        Left,
        Right,
        Run,
        Crouch,
        Interact,
        Cancel
    }
}
