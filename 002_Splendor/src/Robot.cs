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
    /// answers each with a PICK_AND_STORE event.
    /// </summary>
    public class Robot: MonoBehaviour
    {
        public  RobotSettingConfig RobotConfit { get; set; } = new RobotSettingConfig();
    
        public int Type { get; set; }
    
        public bool ShowLog { get; set; }
        protected SplendorGameInfo gameInfo;
        protected GamePlayerInfo playerInfo;
    
        protected void Log(string info)
        {
            if (ShowLog)
                Debug.Log(info);
        }

    
        /// <summary>
        /// Base rating of a board or reserved card; always 0 here, so every buy and reserve scores
        /// 0 unless a subclass overrides this.
        /// </summary>
        protected virtual float CalcFoodScore(FoodCardInfo foodCard,RobotAnalyze gameAnalyze)
        {
            
            return 0;
        }

        /// <summary>
        /// Element id scores higher the fewer units of it the cards need; the result is scaled to
        /// 0..CardElementWeight. If every card needs the same total, the divisor is 0 and the float
        /// result is infinity or NaN.
        /// </summary>
        protected float CalcCardElementScore(int elementId, RobotAnalyze gameAnalyze)
        {
            var num=gameAnalyze.ReqElementsNum[elementId];
            var a2 = ((float) (gameAnalyze.MaxCardReqElementNum - num) * RobotConfit.CardElementWeight);
            var b2 = ((float)(gameAnalyze.MaxCardReqElementNum - gameAnalyze.MinCardReqElementNum));
            return a2 / b2;
        }
        
        /// <summary>
        /// Sum of two parts: this element's share of all required units times ElementWeight, plus
        /// how small its smallest single requirement is, scaled to 0..ClosestElementWeight.
        /// Example: 6 of 30 units with ElementWeight 1 gives 0.2.
        /// </summary>
        protected float CalcElementScore(int elementId,RobotAnalyze gameAnalyze)
        {
            float percent = ((1.0f * gameAnalyze.ReqElementsNum[elementId]) / 1 / gameAnalyze.AllReqElementNum *
                                    RobotConfit.ElementWeight);
            int num = gameAnalyze.ClosestReqElementsNums[elementId];
            // An element that no card needs keeps int.MaxValue here, so this part goes far
            // negative for it. When every smallest requirement is the same, the divisor is 1.
            var a=((float)(gameAnalyze.MaxClosestReqElementNum - num) / 1);
            var b=((float) Mathf.Max(1, gameAnalyze.MaxClosestReqElementNum - gameAnalyze.MinClosestReqElementNum));
            var cp = (float)a / b;
            cp *= RobotConfit.ClosestElementWeight;

            return (percent+cp);
        }
        /// <summary>
        /// Must run before any turn event arrives, since the handlers read gameInfo and playerInfo.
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

        private void OnStartPickNoble(object obj)
        {
            var dto = obj as StartPickNobleDTO;
            // Every robot receives every broadcast; only the one whose player id matches acts.
            if (dto.playerId != playerInfo.PlayerInfo.PlayerId)
                return;
            var ls = dto.nobles;
            // Noble choice is uniformly random among the offered ones; an empty list throws.
            var noble = ls[UnityEngine.Random.Range(0, ls.Count)];
            
            this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
            {
                {"nobleIdx", noble},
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
            // A scripted tutorial move for this stage and round overrides all scoring.
            var guideRobotOperateConfig = GuideRobotOperateConfig.findOne(guideParam);
            if (guideRobotOperateConfig != null)
            {
                string param2 = guideRobotOperateConfig.param;
            
                // Config values come back as strings; the keys below are parsed to the types the
                // receiver expects, and a non-numeric value throws FormatException.
                var cons = Util.GameUtil.StringToMap(param2);
               
                if (cons.ContainsKey("foodElementIds"))
                {
                    var foodElementIdsList = (cons["foodElementIds"] as string)!;
                    var eleIds=new List<int>();
                    // Tutorial element ids are written separated by "|", e.g. "1|1" or "2|3|4".
                    foreach (var a in foodElementIdsList.Split("|"))
                    {
                        eleIds.Add(int.Parse(a));
                    }
                    cons["foodElementIds"] = eleIds;
                }

                if (cons.ContainsKey("operateType"))
                {
                    var sw = cons["operateType"].ToString()!;
                    cons["operateType"] = int.Parse(sw);
                }

                if (cons.ContainsKey("lv"))
                {
                    var lv2= cons["lv"].ToString()!;
                    cons["lv"] = int.Parse(lv2);
                }

                if (cons.ContainsKey("idx"))
                {
                    var idx2= cons["idx"].ToString()!;
                    cons["idx"] = int.Parse(idx2);
                }

                if (cons.ContainsKey("foodStatus"))
                {
                    var foodStatus2= cons["foodStatus"].ToString()!;
                    cons["foodStatus"] = int.Parse(foodStatus2);
                }
                
                DispatchEvent(SplendorGameEvent.RobOperate, cons);
                return;

            }

            // Built fresh each turn so the scores reflect the current board and reserves.
            var gameAnalyze = new RobotAnalyze(gameInfo, playerInfo,RobotConfit.StoreReqWeight,RobotConfit.MaxReqNum);
            //可以操作的类型,
            List<RobotOperate> operates = new List<RobotOperate>();
            {
                Log(" -------------------------   ");

                //筛选食物卡片.选出可行的操作.
                foreach (var food in gameAnalyze.AllFoodCards)
                {
                    float score = CalcFoodScore(food, gameAnalyze);
                    if (playerInfo.CanBuy(food))
                    {
                        var ps = new RobotOperate();
                        ps.OperateType = 1;
                        ps.Lv = food.Lv;
                        ps.Idx = food.Idx;
                        ps.Score = score;
                        ps.FoodStatus = food.Status;
                        ps.FoodCardId = food.CardId;
                        operates.Add(ps);
                    }

                    // Reserving is offered only while fewer than three cards are held in reserve,
                    // and only for cards not already reserved.
                    if (playerInfo.StoreCards.Count<3 && food.Status != FoodStatus.InHand)
                    {
                        var ps = new RobotOperate();
                        ps.OperateType = 2;
                        ps.Lv = food.Lv;
                        ps.Idx = food.Idx;
                        ps.Score = score*RobotConfit.StoreWeight;
                        ps.FoodStatus = food.Status;
                        operates.Add(ps);
                    }
                }
                List<int> eleIdsNotZero = new List<int>();
                Dictionary<int, float> eleScores = new Dictionary<int, float>();
                // Element ids 1 to 5 are the takeable ones; the loop never touches slot 0 or 6.
                for (int i = 1; i < 6; i++)
                {
                    if (gameInfo.FoodElements[i] <= 0)
                        continue;
                    eleIdsNotZero.Add(i);
                    var eleScore = CalcElementScore(i, gameAnalyze);
                    eleScores[i] = eleScore;
                    // Taking two of one element is offered only when more than two are in the
                    // pool, e.g. at least 3.
                    if (gameInfo.FoodElements[i] > 2)
                    {
                        var ps = new RobotOperate();
                        ps.Score = eleScore*2;
                        // With more than 8 tokens held, the double take is scored 0 rather than
                        // removed, so it can still be chosen if nothing scores higher.
                        if (playerInfo.AllElementNum() > 8)
                        {
                            ps.Score = 0;
                        }
                        ps.OperateType = 3;
                        ps.FoodElementIds.Add(i);
                        ps.FoodElementIds.Add(i);
                        operates.Add(ps);
                    }
                }

                // The triple take always uses the first three available ids in id order, not the
                // three best scored.
                if (eleIdsNotZero.Count > 2)
                {
                    var ps = new RobotOperate();
                    ps.OperateType = 3;
                    ps.FoodElementIds.Add(eleIdsNotZero[0]);
                    ps.FoodElementIds.Add(eleIdsNotZero[1]);
                    ps.FoodElementIds.Add(eleIdsNotZero[2]);
                    ps.Score += eleScores[eleIdsNotZero[0]];
                    ps.Score += eleScores[eleIdsNotZero[1]];
                    ps.Score += eleScores[eleIdsNotZero[2]];
                    
                    // Limit is 7 here instead of 8 because this move adds three tokens, not two.
                    if (playerInfo.AllElementNum() > 7)
                    {
                        ps.Score = 0;
                    }
                    operates.Add(ps);
                }

                // Sorted by score descending, so operates[0] is the best move.
                operates.Sort((a, b) =>b.Score.CompareTo(a.Score));

                
                //增加一定的随机性..
                if (RobotConfit.IsRandom)
                {
                    // Shuffling after the sort discards the ranking entirely, making the pick
                    // random among all candidates.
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
                        var food= FoodConfig.findById(op.FoodCardId);

                        Log(String.Format("Robot buy food() {0} need {1}...",food.id,food.requireFoodElements));
                        
                        // Buying is sent with operateType 2; the robot's own internal codes differ
                        // from the event's codes.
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

        void OnReturnElement(object obj)
        {
            ReturnElementNotifyDTO dto=obj as ReturnElementNotifyDTO;
            if (dto.playerId != playerInfo.PlayerInfo.PlayerId)
                return;

            int num = 0;
            // Returns one token of the lowest held element id; if none is held, 0 is sent.
            for (int i = 1; i <= 6; i++)
            {
                if (playerInfo.FoodElements[i] > 0)
                {
                    num = i;
                    break;
                }
            }
            Log("robot ReturnElement.");
            this.DispatchEvent(SplendorGameEvent.RobOperate, new Dictionary<string, object>()
            {
                {"foodElementId", num},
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
        /// Dispatch is delayed to end of frame so the event is not raised from inside the handler
        /// currently running.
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
