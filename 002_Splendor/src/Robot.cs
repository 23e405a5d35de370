/*
 * Drives a computer player through the event system. Init subscribes to turn, token-return and
 * noble-pick notifications and keeps the game and player it plays for; each handler ignores events
 * meant for other players. On its turn the robot plays a scripted guide move for the stage and
 * round if one exists; otherwise it builds a RobotAnalyze, scores every buy, reserve and
 * take-element move, and sends the best one. Every reply goes out through DispatchEvent, which
 * delays it to the end of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using global::Configs;
using global::Util;
using UnityEngine;
using Managers;
namespace Splendor
{

    /// <summary>
    /// Computer opponent that listens for its own turn, token-return and noble-pick events and
    /// answers each with a RobOperate event.
    /// </summary>
    public class Robot: MonoBehaviour
    {
        /// <summary>
        /// Holds the weights and switches used by the scoring below: StoreWeight, ElementWeight,
        /// ClosestElementWeight, CardElementWeight, StoreReqWeight, MaxReqNum and IsRandom.
        /// </summary>
        public  RobotSettingConfig RobotConfig { get; set; } = new RobotSettingConfig();
    
        public int Type { get; set; }
    
        public bool ShowLog { get; set; }
        /// <summary>
        /// Both fields are set by Init, which must run before any subscribed event arrives, since
        /// every handler reads playerInfo.
        /// </summary>
        protected SplendorGameInfo gameInfo;
        protected GamePlayerInfo playerInfo;
    
        protected void Log(string info)
        {
            if (ShowLog)
                Debug.Log(info);
        }

    
        /// <summary>
        /// The base version gives every card 0, so buy and reserve moves score 0 here (reserve is 0
        /// times StoreWeight) unless a subclass overrides this.
        /// </summary>
        protected virtual float CalcFoodScore(FoodCardInfo foodCard,RobotAnalyze gameAnalyze)
        {
            
            return 0;
        }

        /// <summary>
        /// Measures how far the element's total requirement falls below the largest per-card
        /// requirement total, scaled into the per-card range. With Max 10, Min 4, a total of 6 and
        /// weight 1: (10 - 6) * 1 / 6 ≈ 0.67.
        /// </summary>
        protected float CalcCardElementScore(int elementId, RobotAnalyze gameAnalyze)
        {
            var num=gameAnalyze.ReqElementsNum[elementId];
            var weightedGap = ((float) (gameAnalyze.MaxCardReqElementNum - num) * RobotConfig.CardElementWeight);
            var reqNumRange = ((float)(gameAnalyze.MaxCardReqElementNum - gameAnalyze.MinCardReqElementNum));
            return weightedGap / reqNumRange;
        }
        
        /// <summary>
        /// Adds two parts. The first is the element's share of all required units times
        /// ElementWeight; the second favours elements whose smallest nonzero requirement is low.
        /// Example: 10 of 40 units with weight 2 gives 0.5; closest values from 1 to 4, this
        /// element 1 and weight 1 give (4 - 1) / 3 = 1; total 1.5.
        /// </summary>
        protected float CalcElementScore(int elementId,RobotAnalyze gameAnalyze)
        {
            float percent = ((1.0f * gameAnalyze.ReqElementsNum[elementId]) / 1 / gameAnalyze.AllReqElementNum *
                                    RobotConfig.ElementWeight);
            int num = gameAnalyze.ClosestReqElementsNums[elementId];
            // An element that no card needs keeps int.MaxValue here, so this part goes far
            // negative for it. When every smallest requirement is the same, the divisor is 1.
            var closestGap=((float)(gameAnalyze.MaxClosestReqElementNum - num) / 1);
            var closestRange=((float) Mathf.Max(1, gameAnalyze.MaxClosestReqElementNum - gameAnalyze.MinClosestReqElementNum));
            var closestScore = closestGap / closestRange;
            closestScore *= RobotConfig.ClosestElementWeight;

            return (percent+closestScore);
        }
        /// <summary>
        /// robotId is used as the key into gameInfo.Players; the listeners are registered on this
        /// gameObject.
        /// </summary>
        public void Init(int robotId, SplendorGameInfo gameInfo)
        {
            EventManager.GetInst().ListenPayloadEvent(gameObject, SplendorGameEvent.SvrPlayerStartOperate,
                OnOperate);
            EventManager.GetInst().ListenPayloadEvent(gameObject, SplendorGameEvent.SvrPlayerReturnElement,
                OnReturnElement);
            
            EventManager.GetInst().ListenPayloadEvent(gameObject, SplendorGameEvent.SvrStartPickNoble,
                OnStartPickNoble);
            this.gameInfo = gameInfo;
            this.playerInfo = gameInfo.Players[robotId];

        }

        /// <summary>
        /// Picks uniformly among the offered noble indices; Random.Range with int bounds excludes
        /// the upper bound, so any entry can be chosen.
        /// </summary>
        private void OnStartPickNoble(object obj)
        {
            var dto = obj as StartPickNobleDTO;
            if (dto.playerId != playerInfo.PlayerInfo.PlayerId)
                return;
            var nobleIdxs = dto.nobles;
            var nobleIdx = nobleIdxs[UnityEngine.Random.Range(0, nobleIdxs.Count)];
            
            this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
            {
                {"nobleIdx", nobleIdx},
            });
        }

        void OnOperate(object param)
        {
            PlayerStartOperateDTO dto = param as PlayerStartOperateDTO;
            if (dto.playerId != playerInfo.PlayerInfo.PlayerId)
                return;
            Dictionary<string, object> guideParam = new Dictionary<string, object>();
            guideParam.Add("stageId", gameInfo.StageId);
            guideParam.Add("round", gameInfo.Round);
            // A guide config for the current stage and round replaces the analysis entirely with a
            // scripted move.
            var guideRobotOperateConfig = GuideRobotOperateConfig.findOne(guideParam);
            if (guideRobotOperateConfig != null)
            {
                // The map's values arrive as text and are parsed here so the dispatched map has
                // the same shape as a normal move: ints for operateType, lv, idx and foodStatus,
                // and an int list for foodElementIds split on "|", e.g. "3|4|5" becomes [3, 4, 5].
                var guideOperate = Util.GameUtil.StringToMap(guideRobotOperateConfig.param);
               
                if (guideOperate.ContainsKey("foodElementIds"))
                {
                    var foodElementIdsText = (guideOperate["foodElementIds"] as string)!;
                    var eleIds=new List<int>();
                    foreach (var idText in foodElementIdsText.Split("|"))
                    {
                        eleIds.Add(int.Parse(idText));
                    }
                    guideOperate["foodElementIds"] = eleIds;
                }

                if (guideOperate.ContainsKey("operateType"))
                {
                    guideOperate["operateType"] = int.Parse(guideOperate["operateType"].ToString()!);
                }

                if (guideOperate.ContainsKey("lv"))
                {
                    guideOperate["lv"] = int.Parse(guideOperate["lv"].ToString()!);
                }

                if (guideOperate.ContainsKey("idx"))
                {
                    guideOperate["idx"] = int.Parse(guideOperate["idx"].ToString()!);
                }

                if (guideOperate.ContainsKey("foodStatus"))
                {
                    guideOperate["foodStatus"] = int.Parse(guideOperate["foodStatus"].ToString()!);
                }
                
                DispatchEvent(SplendorGameEvent.RobOperate, guideOperate);
                return;

            }

            var gameAnalyze = new RobotAnalyze(gameInfo, playerInfo,RobotConfig.StoreReqWeight,RobotConfig.MaxReqNum);
            //可以操作的类型,
            List<RobotOperate> operates = new List<RobotOperate>();
            {
                Log(" -------------------------   ");

                //筛选食物卡片.选出可行的操作.
                foreach (var food in gameAnalyze.AllFoodCards)
                {
                    // Each card is scored once: a buy move uses the score as is, a reserve move
                    // multiplies it by StoreWeight. Internal types are 1 buy, 2 reserve, 3 take
                    // elements.
                    float score = CalcFoodScore(food, gameAnalyze);
                    if (playerInfo.CanBuy(food))
                    {
                        var operate = new RobotOperate();
                        operate.OperateType = 1;
                        operate.Lv = food.Lv;
                        operate.Idx = food.Idx;
                        operate.Score = score;
                        operate.FoodStatus = food.Status;
                        operate.FoodCardId = food.CardId;
                        operates.Add(operate);
                    }

                    // Reserving is offered only while fewer than three cards are held in reserve,
                    // and only for cards not already reserved.
                    if (playerInfo.StoreCards.Count<3 && food.Status != FoodStatus.InHand)
                    {
                        var operate = new RobotOperate();
                        operate.OperateType = 2;
                        operate.Lv = food.Lv;
                        operate.Idx = food.Idx;
                        operate.Score = score*RobotConfig.StoreWeight;
                        operate.FoodStatus = food.Status;
                        operates.Add(operate);
                    }
                }
                List<int> eleIdsNotZero = new List<int>();
                Dictionary<int, float> eleScores = new Dictionary<int, float>();
                // Element ids 1 to 5; an id with none left in the pool is skipped. Taking two of
                // one element is offered only when the pool holds at least 3 of it, at twice the
                // element score; above 8 held elements the move is kept but scored 0.
                for (int i = 1; i < 6; i++)
                {
                    if (gameInfo.FoodElements[i] <= 0)
                        continue;
                    eleIdsNotZero.Add(i);
                    var eleScore = CalcElementScore(i, gameAnalyze);
                    eleScores[i] = eleScore;
                    if (gameInfo.FoodElements[i] > 2)
                    {
                        var operate = new RobotOperate();
                        operate.Score = eleScore*2;
                        if (playerInfo.AllElementNum() > 8)
                        {
                            operate.Score = 0;
                        }
                        operate.OperateType = 3;
                        operate.FoodElementIds.Add(i);
                        operate.FoodElementIds.Add(i);
                        operates.Add(operate);
                    }
                }

                // Taking three uses the first three available ids in ascending order, not the
                // best-scoring ones: with ids 1, 3, 4 and 5 available it takes 1, 3 and 4. Above 7
                // held elements it is kept but scored 0.
                if (eleIdsNotZero.Count > 2)
                {
                    var operate = new RobotOperate();
                    operate.OperateType = 3;
                    operate.FoodElementIds.Add(eleIdsNotZero[0]);
                    operate.FoodElementIds.Add(eleIdsNotZero[1]);
                    operate.FoodElementIds.Add(eleIdsNotZero[2]);
                    operate.Score += eleScores[eleIdsNotZero[0]];
                    operate.Score += eleScores[eleIdsNotZero[1]];
                    operate.Score += eleScores[eleIdsNotZero[2]];
                    
                    if (playerInfo.AllElementNum() > 7)
                    {
                        operate.Score = 0;
                    }
                    operates.Add(operate);
                }

                // Highest score first, so operates[0] is the best move; with IsRandom the shuffle
                // discards this order and the pick becomes random among all candidates.
                operates.Sort((a, b) =>b.Score.CompareTo(a.Score));

                
                //增加一定的随机性..
                if (RobotConfig.IsRandom)
                {
                    Util.GameUtil.Shuffle<RobotOperate>(operates);
                }

                Log(" -------------------------   ");
            }
            
            // With no move at all (no buyable card, full reserve and too few elements in the pool)
            // the robot passes its turn.
            if (operates.Count == 0)
            {
                this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
                {
                    {"isSkip", true},
                });
                return;
            }
            RobotOperate op = operates[0];
            switch (op.OperateType)
            {
                case 1:
                    {
                        // The config is read only for the log line.
                        var food= FoodConfig.findById(op.FoodCardId);

                        Log(String.Format("Robot buy food() {0} need {1}...",food.id,food.requireFoodElements));
                        
                        // The operateType sent out differs from the internal code: buy is sent as
                        // 2, reserve as 3 and take as 1; foodStatus tells the receiver whether the
                        // card is on the board or in reserve.
                        this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
                        {
                            {"lv", op.Lv},
                            {"idx", op.Idx},
                            {"operateType", 2},
                            {"foodStatus",op.FoodStatus}
                        });
                    }
                    
                    break;
                case 2:
                    Log("Robot StoreFood()...");
                    StoreFood( op.Lv, op.Idx);
                    break;
                case 3:
                    Log("Robot TakeElement()...");
                    TakeElement(op.FoodElementIds);
                    
                    break;
            }
        }

        /// <summary>
        /// Gives back one token per notification: the lowest element id the robot holds any of,
        /// e.g. 0 of id 1 and 2 of id 2 returns 2; if it holds none, 0 is sent.
        /// </summary>
        void OnReturnElement(object obj)
        {
            ReturnElementNotifyDTO dto=obj as ReturnElementNotifyDTO;
            if (dto.playerId != playerInfo.PlayerInfo.PlayerId)
                return;

            int foodElementId = 0;
            for (int i = 1; i <= 6; i++)
            {
                if (playerInfo.FoodElements[i] > 0)
                {
                    foodElementId = i;
                    break;
                }
            }
            Log("robot ReturnElement.");
            this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
            {
                {"foodElementId", foodElementId},
            });
        }

        private void StoreFood(int lv, int idx)
        {
            this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
            {
                {"lv", lv},
                {"idx", idx},
                {"operateType", 3},
            });
        }
        private void TakeElement(List<int> foodElementIds)
        {
            this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
            {
                {"foodElementIds", foodElementIds},
                {"operateType", 1},
            });
        }

        /// <summary>
        /// Runs the dispatch as a coroutine on this MonoBehaviour, so the reply goes out after the
        /// current frame instead of inside the notification handler that triggered it.
        /// </summary>
        void DispatchEvent(int eventType, Dictionary<string, object> param = null)
        {
            StartCoroutine(DoDispatchEvent(eventType, param));
        }
        IEnumerator DoDispatchEvent(int eventType, Dictionary<string, object> param)
        {
            yield return new WaitForEndOfFrame();
            EventManager.GetInst().DispatchEvent(eventType, param);
        }
    }
}
