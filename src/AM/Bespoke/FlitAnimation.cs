namespace AM.Bespoke
{
    /// <summary>
    /// The flit a FlitGroup plays; every value maps to the animator trigger "Default".
    /// </summary>
    public enum FlitAnimation
    {
        Default
    }
}
