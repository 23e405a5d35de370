namespace Configs
{
    /// <summary>
    /// Listener priorities for EventManager.ListenEvent (lower runs first).
    /// </summary>
    public static class ExecutePriority
    {
        public const int Normal = 100;
    }
}
