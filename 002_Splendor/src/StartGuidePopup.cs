/*
 * A popup that offers to start or skip the guide; every path through it sets the guideFinish local
 * data to "1". Start loads GameScene as a stage 6 local robot game against robot id 4. Skip also
 * writes the flag to PlayerPrefs and closes the popup with a zoom. The factory gives the asset
 * bundle and the UI name used to build this popup.
 */
using UnityEngine;
using BaseUI;
using Managers;
using System.Collections.Generic;
using UnityEngine.UI;
using Util;

namespace Splendor
{
    public class StartGuidePopup : BasePopup
    {
        [SerializeField] private BaseBtn startBtn;
        [SerializeField] private BaseBtn skipBtn;


        /// <summary>
        /// Both buttons and the popup's own close event are wired here, so closing the popup any
        /// way marks the guide finished.
        /// </summary>
        public override void Init0(Dictionary<string, object> param)
        {
            startBtn.AddClickListener(StartGuide);
            skipBtn.AddClickListener(SkipGuide);
            AddCloseEvent(() => DataManager.GetInst().SetLocalData("guideFinish", "1"));
        }

        private void StartGuide()
        {
            // Passed to the scene under gameRobotIds; only robot id 4 is listed.
            var gameRobotIds = new List<int> { 4 };
            DataManager.GetInst().SetLocalData("guideFinish", "1");
            LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object> { { "stageId", 6 }, { "gameType", GameType.LocalRobot }, { "gameRobotIds", gameRobotIds } });
        }

        private void SkipGuide()
        {
            DataManager.GetInst().SetLocalData("guideFinish", "1");
            // Only the skip path writes the flag to PlayerPrefs as well as to DataManager.
            PlayerPrefs.SetString("guideFinish", "1");
            LogUtil.Log("guide change to 1", "StartGuidePopup");
            UIManager.GetInst().ClosePopup(this, PopupAniType.ZoomIn);
        }

    }

    /// <summary>
    /// Pairs the mainmenu.ab bundle with the StartGuidePopup UI name.
    /// </summary>
    public class StartGuidePopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "mainmenu.ab";
        }

        public override string UIName()
        {
            return "StartGuidePopup";
        }
    }

}
