/*
 * Sets a 0.5-second initial delay on the first feedback of a serialized MMF_Player whenever
 * ShowIntro is called, and logs the call.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

namespace Splendor
{
	public class FoodCardIntorTest : MonoBehaviour {
		[SerializeField]
		private MMF_Player introPlayer;
		public void ShowIntro()
	    {
			Debug.Log("ShowIntro");
			introPlayer.FeedbacksList[0].SetInitialDelay(0.5f);
		}

		void Start()
		{
		}

		void Update()
		{
		}
	}
}
