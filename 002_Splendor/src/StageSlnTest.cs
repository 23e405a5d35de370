/*
 * A scene loader that, once loading finishes, starts a StageAns batch and writes each game-status
 * name it receives into Canvas/StatusTxt.
 */
using DG.Tweening;
using Managers;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace Splendor
{
	public class StageSlnTest : SceneLoader
	{
		private TMP_Text statusTxt;

		protected override void OnLoadFinish0(Dictionary<string, object> param)
		{
			this.statusTxt = GameObject.Find("Canvas/StatusTxt").GetComponent<TMP_Text>();

			StageAns stageAns = new StageAns();
			stageAns.StartAns();
			EventManager.GetInst().ListenEvent(gameObject, SplendorGameEvent.SvrGameStatusChange, (eventParam) => 
			{
				// The payload must hold a string under gameStatusName; otherwise the cast fails.
				string gameStatusName = (string)eventParam["gameStatusName"];
				statusTxt.text = gameStatusName;
			});
		}

	}
}
