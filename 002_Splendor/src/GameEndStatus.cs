/*
 * Ends a game by ranking every player on score, choosing a winner, handing the ranks to
 * logic.SaveRep and broadcasting SvrGameEnd with the winner id and the sorted player list.
 */
using System;
using System.Collections.Generic;
using global::Configs;
using global::Util;
using UnityEngine;
using Managers;
namespace Splendor
{
    public class GameEndStatus : GameStatus
    {
        public override void Tick(LocalSplendorGameLogic logic)
        {
            var maxScore = 0;
            var winnerId = 0;
            List<GamePlayerInfo> gamePlayerInfos = new List<GamePlayerInfo>(logic.Game.Players.Values);

            // Sorts highest score first, so rank 1 is the top score; players with equal scores
            // still get distinct consecutive ranks, in whatever order the sort leaves them.
            gamePlayerInfos.Sort((a, b) =>b.Score.CompareTo(a.Score));
            Dictionary<int, int> rankDict=new Dictionary<int, int>();
            var rank = 1;
            foreach (var info in gamePlayerInfos)
            {
                rankDict[info.PlayerInfo.PlayerId] = rank++;
                // The comparison is strict and starts from 0, so the winner is the first player in
                // sorted order with a positive score; if every score is 0, winnerId stays 0.
                if (maxScore < info.Score)
                {
                    maxScore = info.Score;
                    winnerId = info.PlayerInfo.PlayerId;
                }
            }
            
            var msg = new GameEndDTO()
            {
                winPlayerId =winnerId,
                gamePlayerInfos=gamePlayerInfos
            };
            logic.SaveRep(false, rankDict);
            logic.BroadcastGameNotify(SplendorGameEvent.SvrGameEnd, msg);
        }
    }
}
