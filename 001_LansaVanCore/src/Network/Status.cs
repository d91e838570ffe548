namespace LansaVan.Core.Network
{
    /// <summary>
    /// The value each step of a task run by the CoroutineManager yields.
    /// </summary>
    public enum Status
    {
        Running,
        Done,
    }
}
