/*
 * Carries the end-of-game broadcast: the winner's id and every player's final state, each
 * converted through GamePlayerInfo.ParseProto in the server's order.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class GameEndDTO : AbstractDTO
    {
        
        public int winPlayerId;
        /// <summary>
        /// ParseProto appends to this list rather than replacing it.
        /// </summary>
        public List<GamePlayerInfo> gamePlayerInfos = new List<GamePlayerInfo>();
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            GameEndBroadcast data = info.GameEnd;
            winPlayerId = data.WinPlayerId;
            foreach (var item in data.GamePlayerInfos)
            {
                gamePlayerInfos.Add(GamePlayerInfo.ParseProto(item));
            }
            return this;
        }
    }
}
