/*
 * Builds one PlayerInfoItem per opponent and routes per-player updates to it by player id. The
 * local player, identified by the cached "playerId", gets no entry, so lookups with that id throw
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class PlayerArea : UIItem
    {
        private Dictionary<int, PlayerInfoItem> playerDir = new Dictionary<int, PlayerInfoItem>();
        public PlayerInfoItem GetPlayerInfoItem(int playerId)
        {
            return playerDir[playerId];
        }

        public void StopAllTimer()
        {
            // Stops the countdown on every opponent item; StartSelfTimer calls this before the
            // local timer starts.
            foreach (var p in playerDir.Values)
            {
                p.StopTimer();
            }
        }
        public override void Init0(Dictionary<string, object> param)
        {
            var players = (Dictionary<int, GamePlayerInfo>)param["players"];
            var playerId = (int)DataManager.GetInst().FindCacheData("playerId");
            foreach (var p in players.Values)
            {
                if (playerId != p.PlayerInfo.PlayerId)
                {
                    var item = UIManager.GetInst()
                        .CreateUIItem<PlayerInfoItem>("splendor.ab"
                            , nameof(PlayerInfoItem)
                            , gameObject
                            , new Dictionary<string, object> { { "playerInfo", p } }
                            , true);
                    // Keyed by player id. A repeated id overwrites the map entry, while the
                    // earlier item stays in the hierarchy.
                    playerDir[p.PlayerInfo.PlayerId] = item;
                }
            }
        }

        public void ChangePlayerRes(int playerId, Dictionary<int, int> eles, Dictionary<int, int> foods)
        {
            playerDir[playerId].ChangeElementNum(eles);
            playerDir[playerId].ChangeFoodNum(foods);
        }

        /// <summary>
        /// Returns the world position of that opponent's item.
        /// </summary>
        public Vector3 PlayerPos(int playerId)
        {
            return playerDir[playerId].transform.position;
        }
    }
}
