namespace ZALBERIO.Ecosystem
{
    /// <summary>
    /// Threshold scores for PushPullProxy's tests: the value is the minimum score that passes.
    /// </summary>
    public enum PushPullStatus
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}
