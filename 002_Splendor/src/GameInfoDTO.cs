/*
 * Builds a client SplendorGameInfo from the game-start broadcast. It copies the stage, pool
 * elements, board cards, players, nobles and operate time, using three private loaders for the
 * nested parts. FoodCardsStack, OperatePlayerId, StepId, Round and GameType are not read here and
 * keep their constructor defaults. SplendorGameInfo.ParseProto, by contrast, also restores the
 * stack, the operating player and the step.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class GameInfoDTO : AbstractDTO
    {
        public SplendorGameInfo gameInfo;
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            GameInfo proto = info.GameInfo;
            var infoBody = proto.Info;
            gameInfo = new SplendorGameInfo();
            gameInfo.StageId = infoBody.StageId;
            // Copies the proto map's entries into a new dictionary, so later changes to the game
            // state leave the message untouched.
            gameInfo.FoodElements = new Dictionary<int, int>(infoBody.FoodElements);
            LoadBoardCardProto(infoBody);
            LoadPlayerInfo(infoBody);
            LoadNobleInfo(infoBody);
            gameInfo.operateTime = infoBody.OperateTime;
            return this;
        }

        private void LoadNobleInfo(Nice.Proto.SplendorGameInfo infoProto)
        {
            foreach (var nobleProto in infoProto.NobleInfos.Values)
            {
                var noble = new NobleInfo();
                noble.Id = nobleProto.Id;
                noble.Idx = nobleProto.Idx;
                // Nobles are keyed by their Idx field, not by the proto map key, and TakePlayerId
                // is left at 0.
                gameInfo.NobleInfos[nobleProto.Idx] = noble;
            }
        }

        private void LoadPlayerInfo(Nice.Proto.SplendorGameInfo infoProto)
        {
            foreach (int playerId in infoProto.Players.Keys)
            {
                GamePlayerInfo playerInfo = GamePlayerInfo.ParseProto(infoProto.Players[playerId]);
                gameInfo.Players[playerId] = playerInfo;
            }
        }

        private void LoadBoardCardProto(Nice.Proto.SplendorGameInfo infoProto)
        {
            // Rebuilds each key's card list in the server's order and then replaces BoardFoodCards
            // as a whole; the per-field copy matches FoodCardInfo.ParseProto.
            Dictionary<int, List<FoodCardInfo>> boardFoodCards = new Dictionary<int, List<FoodCardInfo>>();
            foreach (var key in infoProto.BoardFoodCards.Keys)
            {
                FoodCardInfoList infoListProto = infoProto.BoardFoodCards[key];
                List<FoodCardInfo> infoList = new List<FoodCardInfo>();
                foreach (var cardProto in infoListProto.Infos)
                {
                    FoodCardInfo foodInfo = new FoodCardInfo();
                    foodInfo.Id = cardProto.Id;
                    foodInfo.Idx = cardProto.Idx;
                    foodInfo.Lv = cardProto.Lv;
                    foodInfo.CardId = cardProto.CardId;
                    foodInfo.Status = cardProto.Status;
                    infoList.Add(foodInfo);
                }

                boardFoodCards[key] = infoList;
            }

            gameInfo.BoardFoodCards = boardFoodCards;
        }
    }
}
