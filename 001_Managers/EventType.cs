namespace Managers
{
    /// <summary>
    /// The event ids the Managers files name, each the GameEventType id of the same purpose.
    /// </summary>
    public static class EventType
    {
        public const int UIEvent = GameEventType.UIEvent;
        public const int StartGame = GameEventType.LoginFinish;
        public const int ReleaseAbFinish = GameEventType.AbReleaseFinish;
        public const int ManagerPreInitFinish = GameEventType.ManagerPerLoadFinish;
        public const int ManagerInitFinish = GameEventType.ManagerLoadFinish;
        public const int NetEvent = GameEventType.ReceiveMsg;
        public const int ReconnectSucc = GameEventType.ReconnectSucc;
        public const int GuideFinish = GameEventType.GUIDE_FINISH;
    }
}
