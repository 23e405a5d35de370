/*
 * Runs gameCount local games of stage 4 one after another, with a single robot as player 1, and
 * logs the average number of rounds. A listener object relays RobOperate events to the current
 * game logic. The SvrGameEnd handler destroys the robot, adds that game's rounds to the total and
 * starts the next game until the count reaches zero. StartAns is meant to be called once, because
 * each call adds another pair of listeners.
 */
using Managers;
using System.Collections.Generic;
using UnityEngine;

namespace Splendor
{
	public class StageAns : MonoBehaviour
	{
		/// <summary>
		/// Games still to play; StartAns sets it to gameCount and each game end lowers it by one.
		/// </summary>
		private int restCount;
		private int useRound;
		private LocalSplendorGameLogic logic;
		private RobotSettingConfig robotConfig = new RobotSettingConfig();
		private int gameCount = 20;
		private List<GameObject> gameObjects = new List<GameObject>();
		private int stageId = 4;

		public void StartAns()
		{
			this.restCount = this.gameCount;
			GameObject ansGameObj = new GameObject("listener");

			// Player id 1 is cached to match the robot's PlayerId in StartGame.
			DataManager.GetInst().PutCacheData("playerId", 1);
			EventManager.GetInst().ListenEvent(ansGameObj, SplendorGameEvent.RobOperate, (param) =>
			{
				// The lambda reads the logic field when each event arrives, so it reaches
				// whichever game StartGame created last.
				logic.PlayerOperator(param);
			});

			StartGame(stageId);

			EventManager.GetInst().ListenPayloadEvent(ansGameObj, SplendorGameEvent.SvrGameEnd, (obj) =>
			{
				Clear();
				// The rounds are read before StartGame replaces logic with the next game.
				useRound += logic.Game.Round;
				if (--this.restCount == 0)
				{
					PrintUseRound();
					return;
				}
				Debug.Log($" restCount : [{restCount}]");
				StartGame(stageId);
			});
		}

		public void PrintUseRound()
		{
			// Dividing by 1f forces float division: 300 rounds over 20 games logs 15.
			Debug.Log($"avg use {useRound / 1f / gameCount} round.");
		}

		public void Clear()
		{
			foreach (var item in gameObjects)
			{
				GameObjectManager.DestroyGameObject(item, false);
			}
			this.gameObjects.Clear();
		}

		public void StartGame(int stageId)
		{
			List<GamePlayerInfo> gamePlayerInfos = new List<GamePlayerInfo>();
			var gamePlayerInfo = new GamePlayerInfo();
			gamePlayerInfo.PlayerInfo = new PlayerInfo { PlayerId = 1, PlayerName = "Robot", Avatar = "Avatar_1" };
			gamePlayerInfos.Add(gamePlayerInfo);

			SplendorGameInfo gameInfo = new SplendorGameInfo { StageId = stageId };
			// Players is keyed by player id, here the robot's id of 1.
			gameInfo.Players[1] = gamePlayerInfo;
			var robotObj = new GameObject();
			robotObj.name = "Robot_" + gamePlayerInfo.PlayerInfo.PlayerId;
			var robotScript = robotObj.AddComponent<GameRobot>();
			robotScript.RobotConfig = robotConfig;
			robotScript.Type = gamePlayerInfo.PlayerInfo.PlayerId;
			robotScript.Init(gamePlayerInfo.PlayerInfo.PlayerId, gameInfo);
			// Tracked so that Clear can destroy the robot when the game ends.
			gameObjects.Add(robotObj);

			logic = new LocalSplendorGameLogic();
			logic.InitGame(new GameStartType { StageId = stageId }, gameInfo, gamePlayerInfo);
		}
	}
}
