/*
 * Pits two robot configurations against each other. Robot 1 starts at the defaults, and robot 2
 * plays randomly. After a generation, CalcWinRate picks the config with more wins. If generations
 * remain, that config becomes robot 1 and its Child becomes robot 2; otherwise the config is
 * printed. GameSlnInfo stores per-element counts as 5-bit fields packed into ints, and
 * CurrentStatusAllowOperate lists the store operations possible from that state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using System.Linq;
using Managers;
using Util;

namespace Splendor
{
    public class StageSol
    {
        /// <summary>
        /// Replaced by each StartGame; the RobOperate listener reads this field when each event
        /// arrives.
        /// </summary>
        SplendorGameLogic logic;
		/// <summary>
		/// Keyed by player id 1 and 2, the same keys as winRecord.
		/// </summary>
		private Dictionary<int, RobotSettingConfig> robots = new Dictionary<int, RobotSettingConfig>();
		private int playerCount = 2;
		private List<GameObject> gameObjects = new List<GameObject>();
		private Dictionary<int, int> winRecord = new Dictionary<int, int>();
		private int gameCount = 20;
		private int restCount = 0;
		/// <summary>
		/// Generations left to run; CalcWinRate decrements it before deciding whether to continue.
		/// </summary>
		private int genCount = 1;
		public void StartSln()
		{
			this.restCount = this.gameCount;
			GameObject ansGameObj = new GameObject("listener");

			DataManager.GetInst().PutCacheData("playerId", 1);
			EventManager.GetInst().ListenEvent(ansGameObj, SplendorGameEvent.RobOperate, (param) =>
			{
				logic.PlayerOperator(param);
			});

			robots[1] = new RobotSettingConfig();
			robots[2] = new RobotSettingConfig();
			// Robot 2 is the random one, so the first generation compares the default config
			// against random play.
			robots[2].IsRandom = true;
			this.winRecord[1] = 0;
			this.winRecord[2] = 0;
			StartGame(playerCount);
		}

		public void CalcWinRate()
		{
			Debug.Log("win rate: ");
			// A robot needs strictly more wins than zero, or than the current best, to be chosen;
			// on a tie the earlier key wins. With no wins at all robot 1 stays the best.
			int bestPlayerId = 1;
			int bestWinCount = 0;
			Debug.Log($"---Gen {genCount} finisn ---");
			foreach (var item in winRecord.Keys)
			{
				if (winRecord[item] > bestWinCount)
				{
					bestPlayerId = item;
					bestWinCount = winRecord[item];
				}
				// Wins over gameCount: 12 wins in 20 games logs 0.6.
				Debug.Log($"player {item} win rate [{winRecord[item] * 1.0f / gameCount}]");
			}
			var bestRobot = robots[bestPlayerId];
			// With genCount at 1 it drops to 0 on the first call, so the else branch prints the
			// best config after one generation.
			if (--this.genCount > 0)
			{
				// If robot 2 won, robots[1] now refers to the same config object that robots[2]
				// held.
				robots[1] = bestRobot;
				robots[2] = bestRobot.Child();
				this.restCount = this.gameCount;
				// Counters and the game count are reset, so each generation's rate covers only its
				// own games.
				this.winRecord[1] = 0;
				this.winRecord[2] = 0;
				StartGame(playerCount);
			}
			else
			{
				Debug.Log(" ---------- ");
				bestRobot.PrintConfig();
				Debug.Log(" ---------- ");
			}
		}

		public void Clear()
		{
			foreach (var item in gameObjects)
			{
				GameObjectManager.DestroyGameObject(item, false);
			}
			this.gameObjects.Clear();
		}

		public void StartGame(int playerCount)
		{
			new GamePlayerInfo();

			SplendorGameInfo gameInfo = new SplendorGameInfo();
			gameInfo.StageId = 1;
			logic = new LocalSplendorGameLogic();
		}

		/*
         * 寻找当前能执行的操作类型
         */
		public List<StageSlnOperate> CurrentStatusAllowOperate(GameSlnInfo gameSlnInfo)
		{
			List<StageSlnOperate> operates = new List<StageSlnOperate>();
			foreach (var board in gameSlnInfo.BoardFoodCards.Values)
			{
				foreach (var card in board)
				{
					// Checked for each card. With three or more stored cards the list stays empty;
					// otherwise each board card adds one store operation carrying its Id as
					// cardId.
					if (gameSlnInfo.StoreCards.Count < 3)
					{
						operates.Add(new StageSlnOperate(OperateType.store, new Dictionary<string, object> { { "cardId", card.Id } }));
					}
				}
			}
			return operates;
		}
	}


	public class StageSlnOperate
	{
		public OperateType OperateType { get; set; }
		/// <summary>
		/// The parameterless constructor keeps this empty dictionary, so OperateParam is not null
		/// by default.
		/// </summary>
		public Dictionary<string, object> OperateParam { get; set; } = new Dictionary<string, object>();

		public StageSlnOperate() { }
		public StageSlnOperate(OperateType operateType, Dictionary<string, object> operateParam)
		{
			this.OperateType = operateType;
			// Copies the caller's dictionary, so later adds or removes on it do not change this
			// operation; the values themselves are shared.
			this.OperateParam = new Dictionary<string, object>(operateParam);
		}
	}

    public class GameSlnInfo
    {
        /*
         * 玩家1-4   32位
         * ·拥有的金币数
         * 标注： 玩家个数在变化
         */
        public int PlayerElementInfo;
		/// <summary>
		/// Writes field idx of width bitLen: for idx 2 and bitLen 5 the shift is 10, and bits 10 to
		/// 14 are cleared and then set. bitVal is not masked, so it must fit in bitLen bits or it
		/// sets bits of higher fields.
		/// </summary>
		public static void SetBit(ref int val, int idx, int bitLen, int bitVal)
		{
			int shifLen = idx * bitLen;
			int flag = 0;
			for (int i = 0; i < bitLen; i++)
			{
				flag |= (0b1) << i;
			}
			flag <<= shifLen;
			val &= ~flag;
			val |= bitVal << shifLen;
		}

		/// <summary>
		/// Reads the same field that SetBit writes: for val 0b0101000000, idx 1 and bitLen 5, the
		/// shift is 5 and the result is 10.
		/// </summary>
		public static int GetBit(int val, int idx, int bitLen)
		{
			int shifLen = idx * bitLen;

			int flag = 0;
			for (int i = 0; i < bitLen; i++)
			{
				flag |= 1 << i;
			}

			return (val >> shifLen) & flag;
		}

		/*
         * 场上的食物卡和金币（类型分组）   32位
         * ·金币数
         * ·食物卡 对应分数下：财富、稀有度对应的金币数组最大值
         */
		public int PlayerFoodInfo { get; set; }

		/*
         * 对应的金币堆（类型分组）  32位
         * ·每个金币堆的个数
         * 标注： 如果不需要补充，可以为0
         */
		public int ElementStackInfo { get; set; }

		/// <summary>
		/// Element ids start at 1, and each id has a 5-bit field, shifted by 5 per id.
		/// </summary>
		public int GetPlayerFoodInfoNum(int elementId)
		{
			// Element id 3 shifts by 10, so it reads bits 10 to 14 of PlayerFoodInfo.
			int shifNum = (elementId - 1) * 5;
			return (PlayerFoodInfo >> shifNum) & 0b11111;
		}

		/// <summary>
		/// Only this element's 5-bit field is written; the neighbouring fields keep their bits.
		/// </summary>
		public void SetPlayerFoodInfoNum(int elementId, int elementNum)
		{
			int shifNum = (elementId - 1) * 5;
			int flag = 0b11111 << shifNum;
			PlayerFoodInfo &= ~flag;
			// The value is masked to 5 bits, so counts range from 0 to 31 and 33 is stored as 1.
			PlayerFoodInfo |= (elementNum << shifNum) & flag;
		}

		public int GetElementStackNum(int elementId)
		{
			int shifNum = (elementId - 1) * 5;
			return (ElementStackInfo >> shifNum) & 0b11111;
		}

		/// <summary>
		/// Uses the same 5-bit layout and masking as SetPlayerFoodInfoNum, but on ElementStackInfo.
		/// </summary>
		public void SetElementStackNum(int elementId, int elementNum)
		{
			int shifNum = (elementId - 1) * 5;
			int flag = 0b11111 << shifNum;
			ElementStackInfo &= ~flag;
			ElementStackInfo |= (elementNum << shifNum) & flag;
		}

		/// <summary>
		/// Element id 1 reads bits 0 to 4, id 2 reads bits 5 to 9, and so on.
		/// </summary>
		public int GetElementNum(int elementId)
		{
			// Ids 1 to 6 give whole fields within bits 0 to 29.
			int shifNum = (elementId - 1) * 5; // [0-30]
			return (PlayerElementInfo >> shifNum) & 0b11111; // 0x1f 00011111
		}

		public void SetElementNum(int elementId, int elementNum)
		{
			int shifNum = (elementId - 1) * 5; // [0-30]
			int flag = 0b11111 << shifNum;
			PlayerElementInfo &= ~flag;
			PlayerElementInfo |= (elementNum << shifNum) & flag;
		}

		/*
         * 手上存储的食物卡   存储的食物卡是唯一的
         */
		public List<int> StoreCards { get; set; } = new List<int>();

		/*
         * 场上的食物卡  300
         */
		public Dictionary<int, List<FoodCardInfo>> BoardFoodCards { get; set; } = new Dictionary<int, List<FoodCardInfo>>();

		/*
         * 食物卡堆  haskey ==> 1-3  
         */
		public Dictionary<int, List<FoodCardInfo>> FoodCardsStack { get; set; } = new Dictionary<int, List<FoodCardInfo>>();

        public GameSlnInfo()
        {

        }

        public GameSlnInfo(SplendorGameInfo info)
        {

        }
    }
}
