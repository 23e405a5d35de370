// Stand-in for the game's server: one online game, dealt and kept the way LocalSplendorGameLogic and its statuses do.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Nice.Proto;

namespace GameServer
{
    /// <summary>
    /// The state of one online game and its numbered broadcasts (GameLogicBroadcastInfo, ids from 1).
    /// Phases: 0 waiting for GameStartReady, 1 operate, 2 return elements, 3 pick a noble, 4 ended.
    /// </summary>
    public class Game
    {
        public readonly int Id;
        /// <summary>The players in turn order.</summary>
        public readonly List<GamePlayerInfo> Players = new List<GamePlayerInfo>();
        public bool Ended;
        /// <summary>Dealt and not ended: the game a player can be told about (3403) and rejoin (3404).</summary>
        public bool Running => phase >= 1 && phase <= 3;
        private readonly Server server;
        private readonly Dictionary<int, Player> members = new Dictionary<int, Player>();
        private readonly HashSet<int> ready = new HashSet<int>();
        private readonly HashSet<int> left = new HashSet<int>();
        private readonly Dictionary<int, int> bank = new Dictionary<int, int>();
        private readonly Dictionary<int, List<FoodCardInfo>> board = new Dictionary<int, List<FoodCardInfo>>();
        private readonly Dictionary<int, List<FoodCardInfo>> stacks = new Dictionary<int, List<FoodCardInfo>>();
        /// <summary>Noble idx to NobleConfig id.</summary>
        private readonly Dictionary<int, int> nobles = new Dictionary<int, int>();
        private readonly List<GameLogicBroadcastInfo> log = new List<GameLogicBroadcastInfo>();
        private readonly GameReplay replay = new GameReplay();
        private Tables tables;
        private Configs.StageConfig stage;
        private int phase;
        private int round;
        private List<int> roundList = new List<int>();
        private int operating;
        private int step;
        private List<int> nobleChoices;
        private bool endRound;
        private DateTime deadline;
        private int cardIdGen = 1;

        public Game(Server server, int id, List<Player> players)
        {
            this.server = server;
            Id = id;
            foreach (var p in players)
            {
                members[p.Id] = p;
                p.Game = this;
                var gp = new GamePlayerInfo { PlayerInfo = p.Info() };
                for (int e = 1; e <= 6; e++)
                {
                    gp.FoodElements[e] = 0;
                    gp.BuyFoods[e] = 0;
                }
                Players.Add(gp);
            }
        }

        public void SetReady(Player p)
        {
            ready.Add(p.Id);
            if (phase == 0 && members.Keys.All(id => ready.Contains(id) || left.Contains(id)))
            {
                Deal();
            }
        }

        /// <summary>The player leaves: the game goes on for the others, and ends when nobody is left.</summary>
        public void Leave(Player p)
        {
            left.Add(p.Id);
            p.Game = null;
            if (members.Keys.All(left.Contains))
            {
                phase = 4;
                Ended = true;
            }
            else if (phase == 0)
            {
                SetReady(p);
            }
            else if (operating == p.Id)
            {
                deadline = DateTime.MinValue;
            }
        }

        /// <summary>The broadcasts after the given id, in order.</summary>
        public IEnumerable<GameLogicBroadcastInfo> Since(int broadcastId)
        {
            return log.Skip(Math.Max(broadcastId, 0));
        }

        /// <summary>The state as SplendorGameInfo; the decks only when asked (the replay's start).</summary>
        public SplendorGameInfo Snapshot(bool withStacks)
        {
            var s = new SplendorGameInfo
            {
                StageId = stage.id,
                OperateTime = server.OperateTime,
                OperatingPlayerId = operating,
                StepId = step
            };
            s.FoodElements.Add(bank);
            foreach (var lv in board.Keys)
            {
                s.BoardFoodCards[lv] = Cards(board[lv]);
            }
            foreach (var lv in withStacks ? stacks.Keys : Enumerable.Empty<int>())
            {
                s.FoodCardsStack[lv] = Cards(stacks[lv]);
            }
            foreach (var gp in Players)
            {
                s.Players[gp.PlayerInfo.PlayerId] = gp.Clone();
            }
            foreach (var n in nobles)
            {
                s.NobleInfos[n.Key] = new NobleInfo { Id = n.Value, Idx = n.Key };
            }
            return s;
        }

        private static FoodCardInfoList Cards(List<FoodCardInfo> cards)
        {
            var list = new FoodCardInfoList();
            list.Infos.Add(cards.Where(c => c != null).Select(c => c.Clone()));
            return list;
        }

        /// <summary>Deals as GameInitStatus does, from the online stage row for this player count.</summary>
        private void Deal()
        {
            tables = Tables.Load(server.JsonDir);
            stage = tables.Stages.FirstOrDefault(s => s.online && s.playerNum == Players.Count);
            if (stage == null)
            {
                Server.Log("game " + Id + ": no StageConfig row with online true and playerNum " + Players.Count);
                return;
            }
            string[] elements = stage.foodElements.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                bank[i + 1] = int.Parse(elements[i]);
            }
            if (stage.foodCardConst)
            {
                for (int lv = 1; lv < 4; lv++)
                {
                    stacks[lv] = new List<FoodCardInfo>();
                }
                foreach (var seq in tables.Seqs.Where(r => r.stageId == stage.id).OrderBy(r => r.idx))
                {
                    Configs.FoodConfig food = tables.Food(seq.cardId);
                    stacks[food.lv].Add(NewCard(food.id, food.lv));
                }
            }
            string[] cardNums = stage.foodCardNum.Split(',');
            for (int i = 0; i < cardNums.Length; i++)
            {
                int lv = i + 1;
                int num = int.Parse(cardNums[i]) - (stacks.ContainsKey(lv) ? stacks[lv].Count : 0);
                var pool = tables.Foods.Where(f => f.lv == lv).ToList();
                var dealt = new List<FoodCardInfo>();
                while (dealt.Count < num && pool.Count > 0)
                {
                    dealt.Add(NewCard(pool[0].id, lv));
                    pool.RemoveAt(0);
                    if (pool.Count == 0)
                    {
                        pool = tables.Foods.Where(f => f.lv == lv && !f.guideCard).ToList();
                    }
                }
                Shuffle(dealt);
                if (!stacks.ContainsKey(lv))
                {
                    stacks[lv] = dealt;
                }
                else
                {
                    stacks[lv].AddRange(dealt);
                }
            }
            string[] boardNums = stage.foodBoardNum.Split(',');
            for (int i = 0; i < boardNums.Length; i++)
            {
                int lv = i + 1;
                board[lv] = new List<FoodCardInfo>();
                for (int j = 0; j < int.Parse(boardNums[i]); j++)
                {
                    FoodCardInfo card = Pop(lv);
                    if (card == null)
                    {
                        break;
                    }
                    card.Idx = j;
                    board[lv].Add(card);
                }
            }
            var allNobles = tables.Nobles.ToList();
            Shuffle(allNobles);
            for (int i = 0; i < Math.Min(Players.Count + 1, allNobles.Count); i++)
            {
                nobles[i] = allNobles[i].id;
            }
            replay.ReplayId = Id;
            replay.InitStatus = Snapshot(true);
            Broadcast(20001, b => b.GameInfo = new GameInfo { Info = Snapshot(false) });
            NextTurn();
        }

        private FoodCardInfo NewCard(int cardId, int lv)
        {
            return new FoodCardInfo { Id = cardIdGen++, CardId = cardId, Lv = lv };
        }

        private static void Shuffle<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Shared.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        private FoodCardInfo Pop(int lv)
        {
            if (!stacks.TryGetValue(lv, out var stack) || stack.Count == 0)
            {
                return null;
            }
            FoodCardInfo card = stack[0];
            stack.RemoveAt(0);
            return card;
        }

        private FoodCardInfo Fill(int lv, int idx)
        {
            FoodCardInfo card = Pop(lv);
            if (card != null)
            {
                card.Idx = idx;
                board[lv][idx] = card;
            }
            return card?.Clone();
        }

        private FoodCardInfo BoardCard(int lv, int idx)
        {
            return board.TryGetValue(lv, out var cards) && idx >= 0 && idx < cards.Count ? cards[idx] : null;
        }

        private void Broadcast(int msgId, Action<GameLogicBroadcastInfo> fill = null)
        {
            var b = new GameLogicBroadcastInfo { MsgId = msgId, BroadcastId = log.Count + 1 };
            fill?.Invoke(b);
            log.Add(b);
            foreach (var m in members.Values)
            {
                if (!left.Contains(m.Id))
                {
                    server.Push(m, ProtoMessageID.GameLogicBroadcastInfo, b);
                }
            }
        }

        private GamePlayerInfo Get(int playerId)
        {
            return Players.First(gp => gp.PlayerInfo.PlayerId == playerId);
        }

        /// <summary>The next player's turn (20002), starting a new round when the list is used up; players who left are skipped.</summary>
        private void NextTurn()
        {
            while (true)
            {
                if (roundList.Count == 0)
                {
                    if (round >= 50 || endRound)
                    {
                        End();
                        return;
                    }
                    round++;
                    roundList = Players.Select(gp => gp.PlayerInfo.PlayerId).ToList();
                }
                operating = roundList[0];
                roundList.RemoveAt(0);
                step++;
                if (!left.Contains(operating))
                {
                    break;
                }
                Record(new PlayerOperate { IsSkip = true, StepId = step });
            }
            phase = 1;
            deadline = DateTime.UtcNow.AddMilliseconds(server.OperateTime);
            Broadcast(20002, b => b.PlayerStartOperate = new PlayerStartOperateBroadcast { PlayerId = operating, StepId = step });
        }

        private void Record(PlayerOperate op)
        {
            replay.Operates.Add(new GameReplayStep { Operate = op, StepType = 1, StepId = op.StepId });
        }

        /// <summary>When the turn time runs out: SkipNotify to all, then the turn is skipped (pending returns and a noble pick are made for the player).</summary>
        public void Tick()
        {
            if (phase < 1 || phase > 3 || DateTime.UtcNow < deadline)
            {
                return;
            }
            int playerId = operating;
            int turn = step;
            foreach (var m in members.Values)
            {
                if (!left.Contains(m.Id))
                {
                    server.Push(m, ProtoMessageID.SkipNotify, new SkipNotify { PlayerId = playerId });
                }
            }
            while (step == turn && phase != 4)
            {
                var op = new PlayerOperate { StepId = turn };
                if (phase == 1)
                {
                    op.IsSkip = true;
                }
                else if (phase == 2)
                {
                    op.FoodElementId = Get(playerId).FoodElements.OrderByDescending(e => e.Value).First().Key;
                }
                else
                {
                    op.NobleIdx = nobleChoices[0];
                }
                Operate(playerId, op);
            }
        }

        /// <summary>
        /// One PlayerOperate of the operating player, applied as the status of the phase does it
        /// (PlayerOperateStatus, ReturnElementStatus, PickNobleStatus); others, stale steps and moves
        /// on missing cards are dropped.
        /// </summary>
        public void Operate(int playerId, PlayerOperate op)
        {
            if (phase < 1 || phase > 3 || playerId != operating || op.StepId != step)
            {
                return;
            }
            GamePlayerInfo gp = Get(playerId);
            if (phase == 1 && !op.IsSkip && !CanDo(gp, op)
                || phase == 2 && gp.FoodElements.GetValueOrDefault(op.FoodElementId) <= 0
                || phase == 3 && !nobleChoices.Contains(op.NobleIdx))
            {
                return;
            }
            Record(op);
            if (phase == 2)
            {
                var back = new ReturnElementBroadcast { PlayerId = playerId, FoodElementId = op.FoodElementId };
                back.EleNums[op.FoodElementId] = Add(gp, op.FoodElementId, -1);
                Broadcast(20018, b => b.ReturnElement = back);
                AfterMove(gp, false);
                return;
            }
            if (phase == 3)
            {
                gp.Score += tables.Nobles.First(n => n.id == nobles[op.NobleIdx]).score;
                nobles.Remove(op.NobleIdx);
                CheckEnd(gp);
                Broadcast(20023, b => b.PickNoble = new PickNobleBroadcast { PlayerId = playerId, NobleIdx = op.NobleIdx, Score = gp.Score });
                NextTurn();
                return;
            }
            if (op.IsSkip)
            {
                NextTurn();
                return;
            }
            if (op.OperateType == 1)
            {
                var pick = new PlayerPickEleBroadcast { PlayerId = playerId };
                foreach (int e in op.FoodElementIds)
                {
                    pick.EleNums[e] = Add(gp, e, 1);
                    pick.FoodElementIds.Add(e);
                }
                Broadcast(20006, b => b.PlayerPickEle = pick);
            }
            else if (op.OperateType == 2)
            {
                Buy(gp, op.Lv, op.Idx, op.FoodStatus);
            }
            else
            {
                Store(gp, op.Lv, op.Idx);
            }
            AfterMove(gp, true);
        }

        private bool CanDo(GamePlayerInfo gp, PlayerOperate op)
        {
            switch (op.OperateType)
            {
                case 1:
                    return op.FoodElementIds.All(e => bank.GetValueOrDefault(e) > 0);
                case 2:
                    return op.FoodStatus == 3 ? gp.StoreCards.ContainsKey(op.Idx) : BoardCard(op.Lv, op.Idx) != null;
                case 3:
                    return gp.StoreCards.Count < 3 && (op.Idx == -1 ? stacks.TryGetValue(op.Lv, out var s) && s.Count > 0 : BoardCard(op.Lv, op.Idx) != null);
            }
            return false;
        }

        /// <summary>More than 10 elements: return one (20016); else after a move a noble the player qualifies for (20022); else the next turn.</summary>
        private void AfterMove(GamePlayerInfo gp, bool checkNobles)
        {
            if (gp.FoodElements.Values.Sum() > 10)
            {
                phase = 2;
                deadline = DateTime.UtcNow.AddMilliseconds(server.OperateTime);
                Broadcast(20016, b => b.ReturnElementNotify = new ReturnElementNotifyBroadcast { PlayerId = operating });
                return;
            }
            if (checkNobles)
            {
                nobleChoices = nobles.Where(n => tables.Nobles.First(r => r.id == n.Value).reqFoods.Split(';')
                    .Select(part => part.Split(':'))
                    .All(kv => gp.BuyFoods.GetValueOrDefault(int.Parse(kv[0].Trim())) >= int.Parse(kv[1].Trim())))
                    .Select(n => n.Key).ToList();
                if (nobleChoices.Count > 0)
                {
                    phase = 3;
                    deadline = DateTime.UtcNow.AddMilliseconds(server.OperateTime);
                    var offer = new StartPickNobleBroadcast { PlayerId = operating };
                    offer.Nobles.Add(nobleChoices);
                    Broadcast(20022, b => b.StartPickNoble = offer);
                    return;
                }
            }
            NextTurn();
        }

        /// <summary>Moves n elements from the bank to the player (negative n pays back); returns the player's new count.</summary>
        private int Add(GamePlayerInfo gp, int element, int n)
        {
            bank[element] -= n;
            gp.FoodElements[element] += n;
            return gp.FoodElements[element];
        }

        /// <summary>As LocalSplendorGameLogic.BuyFood: the cost less bought cards, paid with elements first and gold for the rest.</summary>
        private void Buy(GamePlayerInfo gp, int lv, int idx, int foodStatus)
        {
            int cardId;
            if (foodStatus != 3)
            {
                cardId = board[lv][idx].CardId;
                board[lv][idx] = null;
            }
            else
            {
                cardId = gp.StoreCards[idx];
                gp.StoreCards.Remove(idx);
            }
            Configs.FoodConfig food = tables.Food(cardId);
            gp.Score += food.score;
            var buy = new BuyFoodFromBoardBroadcast { PlayerId = gp.PlayerInfo.PlayerId, Lv = lv, Idx = idx, FoodStatus = foodStatus };
            int gold = 0;
            foreach (string part in food.requireFoodElements.Split(';'))
            {
                string[] kv = part.Split(',');
                int e = int.Parse(kv[0]);
                int need = Math.Max(int.Parse(kv[1]) - gp.BuyFoods.GetValueOrDefault(e), 0);
                int give = Math.Min(need, gp.FoodElements.GetValueOrDefault(e));
                if (give > 0)
                {
                    buy.EleNums[e] = Add(gp, e, -give);
                    buy.ReturnEle[e] = give;
                }
                if (give < need)
                {
                    buy.EleNums[6] = Add(gp, 6, give - need);
                    gold += need - give;
                }
            }
            if (gold > 0)
            {
                buy.ReturnEle[6] = gold;
            }
            gp.BuyFoods[food.foodElement] = gp.BuyFoods.GetValueOrDefault(food.foodElement) + 1;
            buy.FoodNums[food.foodElement] = gp.BuyFoods[food.foodElement];
            if (foodStatus != 3)
            {
                buy.FillCard = Fill(lv, idx);
            }
            if (food.score > 0)
            {
                buy.Score = gp.Score;
            }
            Broadcast(20013, b => b.BuyFoodFromBoard = buy);
            CheckEnd(gp);
        }

        /// <summary>As LocalSplendorGameLogic.StoreFood: idx -1 reserves the top of deck lv; one gold while the bank has it.</summary>
        private void Store(GamePlayerInfo gp, int lv, int idx)
        {
            var store = new StoreFoodFromBoardBroadcast { PlayerId = gp.PlayerInfo.PlayerId, Lv = lv, Idx = idx };
            FoodCardInfo card;
            if (idx != -1)
            {
                card = board[lv][idx];
                board[lv][idx] = null;
                store.FoodCardInfo = Fill(lv, idx);
            }
            else
            {
                card = Pop(lv);
            }
            int slot = Enumerable.Range(0, 3).First(i => !gp.StoreCards.ContainsKey(i));
            gp.StoreCards[slot] = card.CardId;
            store.StoreIdx = slot;
            store.BlindCardId = card.CardId;
            if (bank[6] != 0)
            {
                store.FoodElementIds.Add(6);
                store.EleNums[6] = Add(gp, 6, 1);
            }
            Broadcast(20014, b => b.StoreFoodFromBoard = store);
        }

        /// <summary>winType 1: reaching the score limit ends the game when the round ends (20024).</summary>
        private void CheckEnd(GamePlayerInfo gp)
        {
            if (stage.winType == 1 && gp.Score >= int.Parse(stage.winParam))
            {
                endRound = true;
                Broadcast(20024);
            }
        }

        /// <summary>As GameEndStatus: players ranked by score, the replay kept, then 20025.</summary>
        private void End()
        {
            phase = 4;
            Ended = true;
            var ranked = Players.OrderByDescending(gp => gp.Score).ToList();
            var end = new GameEndBroadcast();
            var info = new GameReplayInfo { ReplayId = Id, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), GameType = 2, CanReplay = true };
            int maxScore = 0;
            for (int i = 0; i < ranked.Count; i++)
            {
                int playerId = ranked[i].PlayerInfo.PlayerId;
                info.PlayerRankds[playerId] = i + 1;
                if (maxScore < ranked[i].Score)
                {
                    maxScore = ranked[i].Score;
                    end.WinPlayerId = playerId;
                }
                end.GamePlayerInfos.Add(ranked[i].Clone());
            }
            replay.Operates.Add(new GameReplayStep { StepType = 2 });
            server.ReplayInfos.Add(info);
            server.Replays[Id] = replay;
            Server.Log("game " + Id + " ends, winner " + end.WinPlayerId);
            Broadcast(20025, b => b.GameEnd = end);
        }
    }
}
