/*
 * Holds the integer event ids used with EventManager, and converts player operations between the
 * protobuf PlayerOperate message and the string-keyed dictionaries that SplendorGame and the logic
 * pass around. Both conversions use the same ten keys, so a map built by one can be read by the
 * other.
 */
using UnityEngine;
using Nice.Proto;
using System.Collections.Generic;

namespace Splendor
{
	/// <summary>
	/// Ids are grouped by range: 20001 upward for in-game events, 20100 upward for adding and
	/// kicking players, and 20200 for debug. Each must stay distinct, since listeners subscribe by
	/// value.
	/// </summary>
	public class SplendorGameEvent
	{
		public const int SvrGameStart = 20001;
		public const int SvrPlayerStartOperate = 20002;
		public const int CliPickEle = 20003;
		public const int CliPickFood = 20004;
		public const int SvrPlayerEleChange = 20005;
		public const int SvrPickEle = 20006;
		public const int CliClickFoodElement = 20007;
		public const int CliClickFoodCard = 20008;
		public const int CliClickCancelOper = 20009;
		public const int CliClickConfirmOper = 20010;
		public const int CliClickStoreOper = 20011;
		public const int CliClickBuyOper = 20012;
		public const int SvrBuyFoodFromBoard = 20013;
		public const int SvrStoreFoodFromBoard = 20014;
		public const int SvrNewFood = 20015;
		public const int SvrPlayerReturnElement = 20016;
		public const int CliClickReturnElement = 20017;
		public const int SvrReturnElement = 20018;
		public const int SvrPlayerReturnRes = 20019;
		public const int RobOperate = 20020;
		public const int CliClickNoble = 20021;
		public const int SvrStartPickNoble = 20022;
		public const int SvrPickNoble = 20023;
		public const int SvrGameEndRound = 20024;
		public const int SvrGameEnd = 20025;
		public const int SvrGameStatusChange = 20026;
		public const int CliClickBlindCard = 20027;//点击盲选牌
		public const int CliClickReplayNext = 20028;//下一步回放
		public const int CliExitGameUi = 20029;//退出游戏界面，销毁监听器
		public const int CliGameLoadFinish = 20030;//游戏界面加载完成
		public const int SvrBroadcastIdChange = 20031;//广播消息ID变化

		public const int ClickAddPlayer = 20100;//点击添加AI玩家

		public const int ClickKickPlayer = 20101;//点击踢人

		//调试相关
		public const int DebugSaveGame = 20200;//保存游戏录像
	}

	public class SplendorGameUtil
	{
		/// <summary>
		/// Writes all ten keys every time from whatever the message holds, so unset fields appear
		/// as protobuf defaults (0 or false) rather than as missing keys.
		/// </summary>
		public static Dictionary<string, object> PlayerOperateToMap(Nice.Proto.PlayerOperate operate)
		{
			Dictionary<string, object> map = new Dictionary<string, object>();
			// Copies the ids into a List<int> so that the List<int> cast in
			// ParsePlayerOperateFromMap succeeds on this map.
			List<int> foodElements = new List<int>(operate.FoodElementIds);
			map.Add("operateType", operate.OperateType);
			map.Add("foodElementIds", foodElements);
			map.Add("lv", operate.Lv);
			map.Add("idx", operate.Idx);
			map.Add("foodStatus", operate.FoodStatus);
            map.Add("elementId", operate.ElementId);
            map.Add("nobleIdx", operate.NobleIdx);
			map.Add("isSkip", operate.IsSkip);
			map.Add("stepId", operate.StepId);
			map.Add("foodElementId", operate.FoodElementId);

			return map;
		}

        /// <summary>
        /// Sets only the fields whose key is present, leaving the others at message defaults.
        /// Values are unboxed with direct casts, so a boxed long or string under an int key makes
        /// the cast throw.
        /// </summary>
        public static Nice.Proto.PlayerOperate ParsePlayerOperateFromMap(Dictionary<string,object> param)
        {
			Nice.Proto.PlayerOperate operate = new Nice.Proto.PlayerOperate();
			if (param.ContainsKey("operateType"))
			{
				operate.OperateType = (int)param["operateType"];
			}
            if (param.ContainsKey("foodElementIds"))
            {
                List<int> foodElementIds = (List<int>)param["foodElementIds"];
                // AddRange appends to the new message's empty list, so the ids keep their order.
                operate.FoodElementIds.AddRange(foodElementIds);
            }
            if (param.ContainsKey("lv"))
            {
                operate.Lv = (int)param["lv"];
            }
            if (param.ContainsKey("idx"))
            {
                operate.Idx = (int)param["idx"];
            }
            if (param.ContainsKey("foodStatus"))
            {
                operate.FoodStatus = (int)param["foodStatus"];
            }
            if (param.ContainsKey("elementId"))
            {
                operate.ElementId = (int)param["elementId"];
            }
            if (param.ContainsKey("nobleIdx"))
            {
                operate.NobleIdx = (int)param["nobleIdx"];
            }
            if (param.ContainsKey("isSkip"))
            {
                operate.IsSkip = (bool)param["isSkip"];
            }
            if (param.ContainsKey("stepId"))
            {
                operate.StepId = (int)param["stepId"];
            }
            if (param.ContainsKey("foodElementId"))
            {
                operate.FoodElementId = (int)param["foodElementId"];
            }
            return operate;
        }

	}
}
