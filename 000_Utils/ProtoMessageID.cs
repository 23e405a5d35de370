namespace Nice.Proto
{
    /// <summary>
    /// The network message ids of the client and server frames (NetUtil), one table for both sides.
    /// Requests are answered with the request's seq; pushes come with seq 0.
    /// </summary>
    public static class ProtoMessageID
    {
        public const int GuestLogin = 3001;
        public const int TapLoginReq = 3002;
        public const int StartNotify = 3003;
        public const int ReconnectReq = 3004;
        public const int GameStartReady = 3005;
        public const int SkipNotify = 3006;
        public const int PlayerOperateReq = 3007;
        public const int GameLogicBroadcastInfo = 3008;
        public const int CltSvrExitGame = 3009;
        public const int RoomInfoNotify = 3101;
        public const int RoomCreateReq = 3102;
        public const int RoomKickReq = 3103;
        public const int RoomLeaveReq = 3104;
        public const int RoomReadyReq = 3105;
        public const int RoomChangeInfoNotify = 3106;
        public const int StartGameReq = 3107;
        public const int StartGameNotify = 3108;
        public const int StartMatchReq = 3201;
        public const int MatchedNotify = 3202;
        public const int MatchedConfirmReq = 3203;
        public const int MatchedConfirmNotify = 3204;
        public const int ChangePlayerInfoReq = 3301;
        public const int ReplayRecordsReq = 3401;
        public const int ReplayInfoReq = 3402;
        public const int MainMenuInfoReq = 3403;
        public const int TryReconnectReq = 3404;
        public const int ReconnectGameReq = 3405;
    }
}
