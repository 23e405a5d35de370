/*
 * Defines the base game-logic class that SplendorGame calls into, whose virtual hooks do nothing
 * here, plus replay records that convert to and from their protobuf messages. BroadcastGameNotify
 * is the one non-virtual path and forwards to a Broadcaster owned by each instance.
 */
using Google.Protobuf;
using Nice.Proto;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Splendor
{
	public class SplendorGameLogic
	{
		protected Broadcaster broadcaster = new Broadcaster();
		public virtual void InitGame(GameStartType startType, SplendorGameInfo splendorGame, GamePlayerInfo selfInfo)
		{
		}
		public virtual void PlayerOperator(Dictionary<string, object> param)
		{
		}

		/// <summary>
		/// Arguments reach the Broadcaster in the order msgId, broadcastId, info; broadcastId is 0
		/// when the caller omits it.
		/// </summary>
		public void BroadcastGameNotify(int msgId, object info, int broadcastId = 0)
		{
			broadcaster.BroadcastGameNotify(msgId, broadcastId, info);
		}

		public virtual void SaveRep(bool isDebug, Dictionary<int, int> playerRanks = null)
		{
		}
	}

	public class GameReplay
	{
		public int ReplayId;
		public Nice.Proto.SplendorGameInfo initStatus;
		public List<GameReplayStep> operates = new List<GameReplayStep>();

		/// <summary>
		/// Steps are converted one by one in list order, so replay order is kept; initStatus is
		/// assigned directly.
		/// </summary>
		public Nice.Proto.GameReplay BuildProto()
		{
			Nice.Proto.GameReplay gameReplay = new Nice.Proto.GameReplay();
			gameReplay.ReplayId = this.ReplayId;
			gameReplay.InitStatus = this.initStatus;
			foreach (GameReplayStep step in this.operates)
			{
				gameReplay.Operates.Add(step.BuildProto());
			}
			return gameReplay;
		}

		public static GameReplay ParseProto(Nice.Proto.GameReplay proto)
		{
			GameReplay gameReplay = new GameReplay();
			gameReplay.ReplayId = proto.ReplayId;
			gameReplay.initStatus = proto.InitStatus;
			foreach (Nice.Proto.GameReplayStep step in proto.Operates)
			{
				gameReplay.operates.Add(GameReplayStep.ParseProto(step));
			}
			return gameReplay;
		}
	}

	public class GameReplayStep
	{
		public int idx;
		public int stepType;
		public int stepId;
		public Nice.Proto.PlayerOperate operate;

		/// <summary>
		/// ParseProto and BuildProto map the same four fields, so a round trip keeps them; operate
		/// is assigned directly rather than rebuilt.
		/// </summary>
		public static GameReplayStep ParseProto(Nice.Proto.GameReplayStep proto)
		{
			return new GameReplayStep
			{
				idx = proto.Idx,
				operate = proto.Operate,
				stepType = proto.StepType,
				stepId = proto.StepId
			};
		}

		public Nice.Proto.GameReplayStep BuildProto()
		{
			return new Nice.Proto.GameReplayStep
			{
				Idx = this.idx,
				Operate = this.operate,
				StepType = this.stepType,
				StepId = this.stepId
			};
		}
	}
}
