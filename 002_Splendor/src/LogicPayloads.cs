/*
 * Key names for the Payloads dictionary, through which the game statuses share the round order,
 * current player, noble choices and end state.
 */
namespace Splendor {
    public class LogicPayloads {
        public const string ROUND_PLAYER_LIST = "ROUND_PLAYER_LIST";//这回合玩家id列表
        public const string ROUND_END = "ROUND_END";//这轮是否玩完
        public const string OPERATE_PLAYER_ID = "OPERATE_PLAYER_ID";//当前操作玩家id
        
        public const string PICK_NOBLES = "PICK_NOBLES";//可获得的贵族索引列表
        
        public const string GAME_END = "GAME_END";//游戏结束

        public const string WINNER_PLAYER_ID = "WINNER_PLAYER_ID";//赢家id

    }
}
