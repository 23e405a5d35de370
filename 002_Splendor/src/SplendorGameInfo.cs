/*
 * Holds the whole table state of a match: stage, element pool, board and stacked cards per key,
 * players, nobles and turn fields. It converts this state to and from Nice.Proto.SplendorGameInfo.
 * BuildProto and ParseProto cover the same fields, so a state written and read back keeps them,
 * while Config, Round and GameType are not in the message and come back at their defaults. Nested
 * objects go through their own BuildProto and ParseProto, so anything those omit is not carried on
 * a round trip, such as player elements and bought cards on the way out.
 */
using System.Collections.Generic;
using Configs;
using Nice.Proto;

namespace Splendor
{
    public class SplendorGameInfo
    {
        public SplendorGameInfo()
        {
        }

        public int StageId { get; set; } = 0; //关卡id

        /// <summary>
        /// Neither conversion below sets Config.
        /// </summary>
        public StageConfig Config { get; set; }
        
        
        public int Round { get; set; }//轮数

        public Dictionary<int, int> FoodElements { get; set; } = new Dictionary<int, int>(); //中间所持元素 1-N 2-S 3-E 4-W 5-B 6-R

        public Dictionary<int, List<FoodCardInfo>> BoardFoodCards { get; set; } = new Dictionary<int, List<FoodCardInfo>>(); //中间展示食物牌id 按等级排序

        public Dictionary<int, List<FoodCardInfo>> FoodCardsStack { get; set; } = new Dictionary<int, List<FoodCardInfo>>(); //食物流牌堆牌

        public Dictionary<int, GamePlayerInfo> Players { get; set; } = new Dictionary<int, GamePlayerInfo>();

        public Dictionary<int, NobleInfo> NobleInfos { get; set; } = new Dictionary<int, NobleInfo>();

        public int GameType = 0; //游戏类型

        public int operateTime = 0;
        public int OperatePlayerId = 0; //当前操作人编号
        public int StepId = 0;

        /// <summary>
        /// Writes each collection into the proto's map fields by key, so each local key becomes one
        /// entry and card lists keep their order.
        /// </summary>
        public Nice.Proto.SplendorGameInfo BuildProto()
        {
            Nice.Proto.SplendorGameInfo proto = new Nice.Proto.SplendorGameInfo();
            proto.StageId = StageId;
            foreach (var item in FoodElements)
            {
                proto.FoodElements[item.Key] = item.Value;
            }

            foreach (var lv in BoardFoodCards.Keys)
            {
                var info = BoardFoodCards[lv];
                Nice.Proto.FoodCardInfoList infos = new FoodCardInfoList();
                foreach (var i in info)
                {
                    infos.Infos.Add(i.BuildProto());
                }
                proto.BoardFoodCards[lv] = infos;
            }

            // FoodCardsStack is written the same way as the board: one list per key, in list
            // order.
            foreach (var lv in FoodCardsStack.Keys)
            {
                var info = FoodCardsStack[lv];
                Nice.Proto.FoodCardInfoList infos = new FoodCardInfoList();
                foreach (var i in info)
                {
                    infos.Infos.Add(i.BuildProto());
                }
                proto.FoodCardsStack[lv] = infos;
            }

            foreach (var player in Players)
            {
                proto.Players[player.Key] = player.Value.BuildProto();
            }

            foreach (var noble in NobleInfos)
            {
                proto.NobleInfos[noble.Key] = noble.Value.BuildProto();
            }

            proto.OperateTime = operateTime;
            proto.OperatingPlayerId = OperatePlayerId;
            proto.StepId = StepId;
            return proto;
        }

        /// <summary>
        /// Every collection is replaced with a new one before filling, so the result holds no
        /// references to the proto's maps or lists.
        /// </summary>
        public static SplendorGameInfo ParseProto(Nice.Proto.SplendorGameInfo proto)
        {
            SplendorGameInfo info = new SplendorGameInfo();
            info.StageId = proto.StageId;
            info.FoodElements = new Dictionary<int, int>();
            foreach (var key in proto.FoodElements.Keys)
            {
                info.FoodElements[key] = proto.FoodElements[key];
            }
            info.BoardFoodCards = new Dictionary<int, List<FoodCardInfo>>();
            foreach (var lv in proto.BoardFoodCards.Keys)
            {
                var infoProto = proto.BoardFoodCards[lv];
                List<FoodCardInfo> list = new List<FoodCardInfo>();
                foreach (var cardProto in infoProto.Infos)
                {
                    list.Add(FoodCardInfo.ParseProto(cardProto));
                }
                info.BoardFoodCards[lv] = list;
            }

            info.FoodCardsStack = new Dictionary<int, List<FoodCardInfo>>();
            foreach (var lv in proto.FoodCardsStack.Keys)
            {
                var infoProto = proto.FoodCardsStack[lv];
                List<FoodCardInfo> list = new List<FoodCardInfo>();
                foreach (var cardProto in infoProto.Infos)
                {
                    list.Add(FoodCardInfo.ParseProto(cardProto));
                }
                info.FoodCardsStack[lv] = list;
            }

            info.Players = new Dictionary<int, GamePlayerInfo>();
            foreach (var player in proto.Players)
            {
                info.Players[player.Key] = GamePlayerInfo.ParseProto(player.Value);
            }

            info.NobleInfos = new Dictionary<int, NobleInfo>();
            // Nobles keep the proto map key here, whereas GameInfoDTO keys them by Idx; the two
            // agree only when the map key equals Idx.
            foreach (var noble in proto.NobleInfos) {
                info.NobleInfos[noble.Key] = NobleInfo.ParseProto(noble.Value);
            }

            // operateTime, OperatePlayerId and StepId are plain fields rather than properties, but
            // they round-trip the same way.
            info.operateTime = proto.OperateTime;
            info.OperatePlayerId = proto.OperatingPlayerId;
            info.StepId = proto.StepId;
            return info;
        }

    }
}
