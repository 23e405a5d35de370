/*
 * Sets up a new game when the state is entered. It fills the element pool, builds the three card
 * stacks, deals the board and the nobles, then takes a snapshot of the dealt state for the replay
 * and broadcasts SvrGameStart. The stacks must exist before the board is dealt, since each board
 * slot is filled by FillCardToBoard and a null from it ends that level. The first Tick after
 * entering hands control to RoundStartStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using global::Configs;
using global::Util;
using UnityEngine;
using Managers;
namespace Splendor
{
    public class GameInitStatus : GameStatus
    {
        public override void Enter(LocalSplendorGameLogic logic)
        {
            InitGame(logic);
            // The replay is created only after InitGame, so initStatus records the state as dealt,
            // not an empty game.
            logic.replay = new GameReplay();
            logic.replay.initStatus =  logic.Game.BuildProto();
            GameInfoDTO gameinfo = new GameInfoDTO() { gameInfo = logic.Game };
            logic.BroadcastGameNotify(SplendorGameEvent.SvrGameStart, gameinfo);
        }

        public override void Tick(LocalSplendorGameLogic logic)
        {
            // Enter has already done all setup, so the first tick only moves on to the round
            // start.
            logic.ChangeStatus(new RoundStartStatus());
        }
        public void InitGame(LocalSplendorGameLogic splendorGame)
        {
            InitFoodElement(splendorGame);
            InitFoodCard(splendorGame);
            InitFoodBoard(splendorGame);
            InitNoble(splendorGame);
        }

        public void InitNoble(LocalSplendorGameLogic splendorGame)
        {
            // The empty filter asks for every noble config; the list is shuffled in place and the
            // first playerNum+1 entries are dealt, e.g. 4 nobles for 3 players, so at least that
            // many configs must exist.
            var nobles=NobleConfig.findAll(new Dictionary<string, object>());
            Util.GameUtil.Shuffle<NobleConfig>(nobles);
            for(int i=0;i<splendorGame.Game.Config.playerNum+1;i++)
            {
                var nobleConfig= nobles[i];
                NobleInfo nobleInfo= new NobleInfo();
                nobleInfo.Id=nobleConfig.id;
                nobleInfo.Idx=i;
                // The slot key and Idx are both i, so a noble's index matches its slot.
                splendorGame.Game.NobleInfos[i]=nobleInfo;
            }
           
            
        }
        public void InitFoodElement(LocalSplendorGameLogic splendorGame)
        {
            // foodElements is a comma-separated list of counts; entry i goes to element id i+1, so
            // "7,7,7,7,7" puts 7 in each of ids 1 to 5; int.Parse throws on any non-number.
            var foods = splendorGame.Game.Config.foodElements.Split(',');
            for (int i = 0; i < foods.Length; i++)
            {
                splendorGame.Game.FoodElements[i+1] = int.Parse(foods[i]);
            }
        }

        /// <summary>
        /// Tops up each level's stack to the count in foodCardNum ("lv1,lv2,lv3"). Cards already
        /// placed by the fixed stage sequence count towards it: with "40,30,20" and 5 fixed level-1
        /// cards, 35 more are drawn. Cards are taken in config order, not at random; only their
        /// order in the stack is shuffled afterwards.
        /// </summary>
        private void RandomFoodCard(LocalSplendorGameLogic splendorGame)
        {
            var foodNums = splendorGame.Game.Config.foodCardNum.Split(',');
            //初始化卡片栈.
            for (int i = 0; i < foodNums.Length; i++)
            {
                var lv = i + 1; //Lv 1-3
                var num = int.Parse(foodNums[i]);
                if (splendorGame.Game.FoodCardsStack.ContainsKey(lv))
                {
                    num -= splendorGame.Game.FoodCardsStack[lv].Count;
                }

                var pars = new Dictionary<string, object>();
                pars.Add("lv", lv);
                var cards = FoodConfig.findAll(pars);
                List<FoodCardInfo> ls = new List<FoodCardInfo>();
                // Stops once the count is reached or a refill returns no cards; a count of 0 or
                // less draws nothing.
                while (ls.Count < num && cards.Count > 0) //没有那么多牌
                {
                    var card = cards[0];
                    cards.RemoveAt(0);
                    var info = splendorGame.CreateFoodCardInfo(card.id, lv);
                    ls.Add(info);
                    // When the level's configs run out they are fetched again without guide cards,
                    // so the same card ids can appear more than once in a stack.
                    if (cards.Count == 0)
                    {
                        //没有卡了.换一套卡.
                        var refillPars = new Dictionary<string, object>();
                        refillPars.Add("lv", lv);
                        //新手卡不再出现.
                        refillPars.Add("guideCard", false);
                        cards = FoodConfig.findAll(refillPars);
                    }
                }

                // Only the newly drawn cards are shuffled, and they are appended after any
                // fixed-sequence cards, which keep their order at the front.
                Util.GameUtil.Shuffle<FoodCardInfo>(ls);
                if (!splendorGame.Game.FoodCardsStack.ContainsKey(lv))
                {
                    splendorGame.Game.FoodCardsStack[lv] = ls;
                }
                else
                {
                    splendorGame.Game.FoodCardsStack[lv].AddRange(ls);
                }
            }
        }

        /// <summary>
        /// With foodCardConst set, the three level stacks are reset and filled with the stage's
        /// fixed sequence ordered by idx; RandomFoodCard then runs in every case and creates any
        /// stack that does not exist yet.
        /// </summary>
        public void InitFoodCard(LocalSplendorGameLogic splendorGame)
        {
            var stageConfig = splendorGame.Game.Config;
            if (stageConfig.foodCardConst)
            {
                var pars = new Dictionary<string, object>();
                pars.Add("stageId", stageConfig.id);
                var roundCards = StageFoodSeqConfig.findAll(pars);
                
                //排序.
                roundCards.Sort((a, b) =>
                { return a.idx.CompareTo(b.idx); });
                
                for(int i=1;i<4;i++)
                    splendorGame.Game.FoodCardsStack[i] = new List<FoodCardInfo>();
                //按顺序赋值卡片.
                for (int i = 0; i < roundCards.Count; i++)
                {
                    var seqConfig = roundCards[i];
                    // The level comes from the card's own config, not from the sequence entry.
                    var card = FoodConfig.findById(seqConfig.cardId);
                    var cardInfo = splendorGame.CreateFoodCardInfo(card.id, card.lv);
                    splendorGame.Game.FoodCardsStack[card.lv].Add(cardInfo);
                }
                
            }

            RandomFoodCard(splendorGame);
        }

        /// <summary>
        /// For each level in foodBoardNum a slot list is built one slot at a time: a null
        /// placeholder is added and FillCardToBoard(lv, j) fills it. On a null result the
        /// placeholder is removed and the rest of that level is skipped, so "4,4,4" with only two
        /// level-3 cards leaves two level-3 slots.
        /// </summary>
        public void InitFoodBoard(LocalSplendorGameLogic splendorGame)
        {
            var boardNums = splendorGame.Game.Config.foodBoardNum.Split(',');
            for (int i = 0; i < boardNums.Length; i++)
            {
                var lv = i + 1;
                splendorGame.Game.BoardFoodCards[lv] = new List<FoodCardInfo>();
                for (int j = 0; j < int.Parse(boardNums[i]); j++)
                {
                    splendorGame.Game.BoardFoodCards[lv].Add(null);
                    var info=splendorGame.FillCardToBoard(lv,j);
                    if (info == null)
                    {
                        //牌堆已经没牌了.就
                        splendorGame.Game.BoardFoodCards[lv].RemoveAt(j);
                        break;
                    }
                }
                
            }
        }
        
    }

}
