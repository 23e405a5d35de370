namespace Splendor
{
    /// <summary>
    /// The "gameType" scene parameter that GameLoader reads.
    /// </summary>
    public static class GameType
    {
        public const int LocalRobot = 1;
        public const int Online = 2;
        public const int Replay = 3;
        public const int Restore = 4;
    }
}
