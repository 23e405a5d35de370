/*
 * Runs a match entirely on the client as a chain of GameStatus objects. InitGame loads the stage
 * config and adds robot players; after that, ChangeStatus exits the old status, enters the new one
 * and ticks it at once, so one tick can chain straight into the next status. PlayerOperator
 * records each input in the replay and hands it to the current status. The statuses call back into
 * the action methods here, which change Game and broadcast a DTO for every change. Payloads is the
 * shared blackboard the statuses use to pass the round order, the current player and the end flags
 * to each other.
 */
using System;
using System.Collections.Generic;
using Configs;
using DG.Tweening.Plugins;
using Managers;
using Nice.Proto;
using UnityEngine;
using DataManager = Managers.DataManager;
using EventManager = Managers.EventManager;

namespace Splendor {
    public class LocalSplendorGameLogic : SplendorGameLogic {
        /// <summary>
        /// Holds all board, bank and player state; every action method here changes it in place.
        /// </summary>
        public SplendorGameInfo Game { get; set; }
        /// <summary>
        /// Keyed by the LogicPayloads constants; values are stored as object, so readers cast them
        /// back to int, bool or List&lt;int&gt;.
        /// </summary>
        public Dictionary<string, object> Payloads { get; set; } = new Dictionary<string, object>();
        protected GameStatus currentStatus;
        /// <summary>
        /// Collects every operation as a step; SaveRep appends the end-marker step and then
        /// persists the whole replay.
        /// </summary>
        public GameReplay replay;
        /// <summary>
        /// Source of the runtime Ids handed out by CreateFoodCardInfo; it starts at 1 and grows by
        /// one per card.
        /// </summary>
        private int cardIdGen = 1;

        public override void InitGame(GameStartType startType, SplendorGameInfo splendorGame, GamePlayerInfo selfInfo) {
            Game = splendorGame;
            // The config has to be set first, because the player count here and the win rules in
            // CheckEnd are read from it.
            Game.Config = Configs.StageConfig.findById(Game.StageId);
            Game.Players[selfInfo.PlayerInfo.PlayerId] = selfInfo;
            var robotIds = startType.GameRobotIds;
            // Robots take ids -1 down to -(playerNum-1), with robot i using GameRobotIds[i-1];
            // with playerNum 4 this adds players -1, -2 and -3 from entries 0, 1 and 2.
            for (int i = 1; i <= Game.Config.playerNum - 1; i++) {
                var config = Configs.RobotConfig.findById(robotIds[i - 1]);
                Game.Players[-i] = new GamePlayerInfo() {
                    IsRobot = true,
                    PlayerInfo = new PlayerInfo() {
                        PlayerName = config.name,
                        Avatar = config.avatar,
                        PlayerId = -i
                    }
                };
            }

            // Each robot gets its own GameObject carrying a GameRobot component, registered
            // through LoadSceneManager.AddRoot and initialised with its id and the shared Game.
            foreach (var item in Game.Players.Values) {
                if (item.IsRobot) {
                    var robotObject = new GameObject();
                    robotObject.name = "Robot_" + item.PlayerInfo.PlayerId;
                    var robot = robotObject.AddComponent<GameRobot>();
                    Managers.LoadSceneManager.GetInst().AddRoot(robotObject);
                    robot.Init(item.PlayerInfo.PlayerId, Game);
                }
            }

            // Entering the init status starts the status chain, and ChangeStatus also ticks it
            // right away.
            ChangeStatus(new GameInitStatus());
        }

        public override void PlayerOperator(Dictionary<string, object> param) {
            var operateDto = SplendorGameUtil.ParsePlayerOperateFromMap(param);
            //保存回放
            GameReplayStep step = new GameReplayStep() {
                operate = operateDto
            };
            // Step type 1 marks a player operation; SaveRep appends a type 2 step as the end
            // marker, which ReplayGameLogic stops on.
            step.stepType = 1;
            replay.operates.Add(step);
            // The step is recorded before the current status handles it, so the replay holds
            // inputs in the same order they were applied.
            currentStatus.PlayerOperator(this, param);
        }

        public void PickNoble(int playerId, int nobleIdx) {
            var player = Game.Players[playerId];
            // nobleIdx is a key into NobleInfos, so removing it leaves the keys of the remaining
            // nobles unchanged.
            var noble = Configs.NobleConfig.findById(Game.NobleInfos[nobleIdx].Id);
            player.Score += noble.score;
            Game.NobleInfos.Remove(nobleIdx);
            //游戏是否结束
            CheckEnd(playerId);
            var dto = new PickNobleDTO() {
                playerId = playerId,
                nobleIdx = nobleIdx,
                score = player.Score
            };
            BroadcastGameNotify(SplendorGameEvent.SvrPickNoble, dto);
        }

        public bool CheckEnd(int playerId) {
            var playerInfo = Game.Players[playerId];

            // winType 1 treats winParam as a score threshold; with "15", this player reaching 15
            // points sets GAME_END, which RoundEndStatus reads after the round.
            if (Game.Config.winType == 1) {
                int scoreLimit = int.Parse(Game.Config.winParam);
                if (playerInfo.Score >= scoreLimit) {
                    Payloads[LogicPayloads.GAME_END] = true;
                    BroadcastGameNotify(SplendorGameEvent.SvrGameEndRound, new GameEndRoundDTO());
                    return true;
                }

                return false;
            }

            else if (Game.Config.winType == 2) {
                //炖
                string[] recipeParams = Game.Config.winParam.Split(",");
                for (int i = 0; i < recipeParams.Length; i++) {
                    if (playerInfo.FoodNum(i + 1) < int.Parse(recipeParams[i])) {
                        return false;
                    }
                }

                return true;
            }

            // Any other winType reports the game as ended.
            return true;
        }

        /// <summary>
        /// Returns the Idx of every noble whose reqFoods map (element id to count) this player's
        /// FoodNum meets in full; an empty list means there is nothing to pick.
        /// </summary>
        public List<int> CheckNoble(int playerId) {
            List<int> nobles = new List<int>();
            var player = Game.Players[playerId];
            foreach (var info in Game.NobleInfos.Values) {
                var map = Util.GameUtil.StringToMap(NobleConfig.findById(info.Id).reqFoods);
                bool isMatch = true;
                foreach (var key in map.Keys) {
                    int elementId = int.Parse(key);
                    int reqNum = int.Parse(map[key].ToString());
                    if (player.FoodNum(elementId) < reqNum) {
                        isMatch = false;
                        break;
                    }
                }

                if (isMatch) {
                    nobles.Add(info.Idx);
                }
            }

            return nobles;
        }

        public void ChangeStatus(GameStatus status) {
            // playerId only feeds the log line, and it stays 0 until some player has operated.
            int playerId = 0;
            if (Payloads.ContainsKey(LogicPayloads.OPERATE_PLAYER_ID)) {
                playerId = (int)Payloads[LogicPayloads.OPERATE_PLAYER_ID];
            }

            Log($"logic playerId {playerId} change to {status.GetType()}");
            // Order matters here. The new status enters while currentStatus still points to the
            // old one, and currentStatus is set before Tick so that a ChangeStatus made from Tick
            // exits the right status. Tick can therefore recurse, for example RoundStart to
            // PlayerOperate to RoundEnd within one call.
            currentStatus?.Exit(this);
            status.Enter(this);
            EventManager.GetInst().DispatchEvent(SplendorGameEvent.SvrGameStatusChange, new Dictionary<string, object>() {
                { "gameStatusName", status.GetType().Name }
            });
            currentStatus = status;
            status.Tick(this);
        }

        public void Log(string info) {
        }

        /// <summary>
        /// 从牌堆补充一张牌到牌面
        /// </summary>
        public FoodCardInfo FillCardToBoard(int lv, int pos) {
            // Returns null without touching the board when that level's stack is empty, leaving
            // the slot as it was.
            var card = PopCardFromStack(lv);
            if (card == null) {
                return null;
            }

            card.SetIdx(pos);
            Game.BoardFoodCards[lv][pos] = card;
            return card;
        }

        /// <summary>
        /// Same draw as FillCardToBoard, but the popped card is always returned, null on an empty
        /// stack; callers have already cleared the slot, so in that case it stays null.
        /// </summary>
        public FoodCardInfo FillCardToBoardNotify(int lv, int pos) {
            var card = PopCardFromStack(lv);
            if (card != null) {
                card.SetIdx(pos);
                Game.BoardFoodCards[lv][pos] = card;
            }

            return card;
        }

        /// <summary>
        /// Cards are drawn from the front of the list, so index 0 is the top of the stack.
        /// </summary>
        public FoodCardInfo PopCardFromStack(int lv) {
            var stack = Game.FoodCardsStack[lv];
            if (stack.Count == 0) {
                return null;
            }

            var card = stack[0];
            stack.RemoveAt(0);
            return card;
        }

        public void StoreFood(int playerId, int lv, int idx) {
            FoodCardInfo storeCard = null;
            StoreFoodFromBoardDTO dto =
                new StoreFoodFromBoardDTO();
            // idx -1 means a blind reserve from the top of the stack, and dto.foodCardInfo then
            // stays unset; an empty stack reserves nothing. Otherwise the slot is cleared first and
            // then refilled from the stack.
            if (idx != -1) {
                storeCard = Game.BoardFoodCards[lv][idx];
                Game.BoardFoodCards[lv][idx] = null;
                var fillCard = FillCardToBoardNotify(lv, idx);
                dto.foodCardInfo = fillCard;
            }
            else {
                storeCard = PopCardFromStack(lv);
                if (storeCard == null) {
                    return;
                }
            }

            //添加到手牌
            var player = Game.Players[playerId];
            // First free slot from 0 to 2, or -1 when all three are taken.
            int storeIdx = EmptyStoreIdx(player);
            // The stored card is a new FoodCardInfo that copies only CardId and Lv, marked InHand,
            // with its hand slot as Idx.
            var newCard = new FoodCardInfo();
            newCard.CardId = storeCard.CardId;
            newCard.Lv = storeCard.Lv;
            newCard.Status = FoodStatus.InHand;
            newCard.Idx = storeIdx;
            player.StoreCards[storeIdx] = newCard;

            //获得黄金
            List<int> foodElementIds = new List<int>();
            Dictionary<int, int> eleNums = new Dictionary<int, int>();
            // Element 6 is granted only while the bank still holds some; it is also what BuyFood
            // draws on to cover any shortfall.
            if (Game.FoodElements[6] != 0) {
                foodElementIds.Add(6);
                eleNums[6] = AddElementToPlayer(playerId, 6);
            }

            dto.playerId = playerId;
            // blindCardId is filled for both board and blind reserves, while foodCardInfo carries
            // only the board refill.
            dto.blindCardId = storeCard.CardId;
            dto.lv = lv;
            dto.idx = idx;
            dto.foodElementIds = foodElementIds;
            dto.eleNums = eleNums;
            dto.storeIdx = storeIdx;

            BroadcastGameNotify(SplendorGameEvent.SvrStoreFoodFromBoard, dto);
        }

        int EmptyStoreIdx(GamePlayerInfo playerInfo) {
            for (int i = 0; i < 3; i++) {
                if (!playerInfo.StoreCards.ContainsKey(i)) {
                    return i;
                }
            }

            return -1;
        }

        public void BuyFood(int playerId, int lv, int idx, int foodStatus) {
            //购买
            FoodCardInfo buyCard;
            //取牌
            var player = Game.Players[playerId];
            // Any foodStatus other than InHand takes the board slot [lv][idx]; InHand takes the
            // player's stored card at hand slot idx. Only the board case refills the slot
            // afterwards.
            if (foodStatus != FoodStatus.InHand) {
                buyCard = Game.BoardFoodCards[lv][idx];
                Game.BoardFoodCards[lv][idx] = null;
            }
            else {
                buyCard = player.StoreCards[idx];
                player.StoreCards.Remove(idx);
            }

            Log($"player {playerId} buy food {buyCard.CardId}");
            //计算得分
            var foodConfig = Configs.FoodConfig.findById(buyCard.CardId);
            player.Score += foodConfig.score;
            // The entry for the card's element must exist before it is incremented below.
            if (!player.BuyFoodCards.ContainsKey(foodConfig.foodElement)) {
                player.BuyFoodCards[foodConfig.foodElement] = 0;
            }

            // Requirements are computed from the cards bought before this one, because the new
            // card's element is only counted after payment.
            var requireElements = buyCard.RequireElements(player.BuyFoodCards);
            Dictionary<int, int> returnEle = new Dictionary<int, int>();
            Dictionary<int, int> eleNums = new Dictionary<int, int>();
            returnEle[6] = 0;
            // For each element, regular elements pay first and element 6 covers the rest. Example:
            // a cost of {1:3} with 1 of element 1 held pays 1 of element 1 and 2 of element 6.
            // That gives returnEle {1:1, 6:2}, while eleNums holds the player's counts left after
            // paying.
            foreach (var eleType in requireElements.Keys) {
                //尝试付普通材料
                int num = requireElements[eleType];
                int heldNum = PlayerElementNum(playerId, eleType);
                int giveNum = Mathf.Min(num, heldNum);
                if (giveNum > 0) {
                    eleNums[eleType] = SubElementToPlayer(playerId, eleType, giveNum);
                    returnEle[eleType] = giveNum;
                }

                //尝试付黄金
                if (giveNum < num) {
                    eleNums[6] = SubElementToPlayer(playerId, 6, num - giveNum);
                    returnEle[6] += (num - giveNum);
                }
            }

            // The element 6 entry is dropped when none was spent, so the DTO lists only elements
            // that were actually paid.
            if (returnEle[6] == 0) {
                returnEle.Remove(6);
            }

            player.BuyFoodCards[foodConfig.foodElement] += 1;
            Dictionary<int, int> foodNum = new Dictionary<int, int>();
            foodNum.Add(foodConfig.foodElement, player.BuyFoodCards[foodConfig.foodElement]);

            //补牌
            FoodCardInfo fillCard = null;
            if (foodStatus != FoodStatus.InHand) {
                fillCard = FillCardToBoardNotify(lv, idx);
            }
            var dto = new BuyFoodFromBoardDTO();
            dto.playerId = playerId;
            dto.lv = lv;
            dto.idx = idx;
            dto.eleNums = eleNums;
            dto.foodNums = foodNum;
            dto.returnEle = returnEle;
            dto.fillCard = fillCard;
            dto.foodStatus = foodStatus;
            // dto.score is filled only when the card gives points.
            if (foodConfig.score > 0) {
                dto.score = player.Score;
            }

            BroadcastGameNotify(SplendorGameEvent.SvrBuyFoodFromBoard, dto);
            // Unlike PickNoble, the end check runs after the broadcast here.
            CheckEnd(playerId);
        }

        public FoodCardInfo CreateFoodCardInfo(int foodId, int lv) {
            return new FoodCardInfo() {
                Id = cardIdGen++,
                CardId = foodId,
                Lv = lv,
            };
        }

        //添加珠宝，返回数量
        public int AddElementToPlayer(int playerId, int elementId) {
            // Moves one unit from the bank to the player, creating the player's entry on the first
            // gain, and returns the player's new count.
            Game.FoodElements[elementId]--;
            var playerInfo = Game.Players[playerId];
            if (playerInfo.FoodElements.ContainsKey(elementId)) {
                playerInfo.FoodElements[elementId]++;
            }
            else {
                playerInfo.FoodElements[elementId] = 1;
            }

            return playerInfo.FoodElements[elementId];
        }

        //珠宝数量
        public int PlayerElementNum(int playerId, int elementId) {
            var playerInfo = Game.Players[playerId];
            if (playerInfo.FoodElements.ContainsKey(elementId)) {
                return playerInfo.FoodElements[elementId];
            }

            return 0;
        }

        public int SubElementToPlayer(int playerId, int elementId, int amount) {
            // Reverse of AddElementToPlayer for amount units: the bank gains them and the player's
            // remaining count is returned.
            Game.FoodElements[elementId] += amount;
            var playerInfo = Game.Players[playerId];
            playerInfo.FoodElements[elementId] -= amount;
            return playerInfo.FoodElements[elementId];
        }

        public override void SaveRep(bool isDebug, Dictionary<int, int> playerRanks = null) {
            //是否保存回放
            if (!Game.Config.recordReplay) {
                return;
            }
            //保存回放
            var endStep = new GameReplayStep();
            endStep.stepType = 2;
            replay.operates.Add(endStep);
            // The new id keys both the GameReplayInfo summary and the replay proto, and is then
            // appended to the LocalReplay list so the replay can be found later.
            int repId = DataManager.GetInst().CreateLocalDataId(typeof(GameReplay));
            replay.ReplayId = repId;
            var repInfo = new GameReplayInfo();
            repInfo.ReplayId = repId;
            repInfo.Timestamp = Util.GameUtil.CurrentTime();
            repInfo.IsDuebg = isDebug;
            repInfo.GameType = Game.GameType;
            repInfo.CanReplay = true;
            if (playerRanks != null) {
                repInfo.PlayerRankds.Add(playerRanks);
            }

            DataManager.GetInst().Save(string.Format("{0}", repId), repInfo);
            //保存回放
            Nice.Proto.GameReplay repProto = replay.BuildProto();
            DataManager.GetInst().Save(string.Format("{0}", repId), repProto);
            LocalReplay repList = new LocalReplay();
            DataManager.GetInst()
                .Load(typeof(LocalReplay), LocalReplay.Parser, ref repList);
            repList.RepId.Add(repId);
            DataManager.GetInst().Save(repList);
        }
    }
}
