/*
 * Fills one row of the replay list from the GameReplayInfo passed under "replayInfo": a result
 * label, a solo or online label, the time and a replay button. The result is read from
 * PlayerRankds using the cached "playerId" as the key, and rank 1 means victory. Debug games skip
 * that lookup. Clicking replay loads GameScene in Replay mode with the replay id and an online
 * flag.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;
using Nice.Proto;
using TMPro;
using UnityEngine;
using Util;

namespace Splendor
{
    public class ReplayItem : UIItem
    {
        [SerializeField] private TMP_Text resTxt;
        [SerializeField] private TMP_Text timeTxt;
        [SerializeField] private TMP_Text gameTypeTxt;
        [SerializeField] private BaseBtn replayBtn;
        
        public override void Init0(Dictionary<string, object> param)
        {
            var replayInfo = param["replayInfo"] as GameReplayInfo;
            
            // The cached value is unboxed straight to int and then used as the PlayerRankds key.
            var playerId = (int)DataManager.GetInst().FindCacheData("playerId");
            if (replayInfo.IsDuebg)
            {
                resTxt.text = LocalizationManager.GetString("item_debug");
                resTxt.color = Color.gray;
            }
            else if (replayInfo.PlayerRankds[playerId] == 1)
            {
                resTxt.text = LocalizationManager.GetString("item_victory");
                resTxt.color = Color.green;
            }
            else
            {
                resTxt.text = LocalizationManager.GetString("item_defeat");
                resTxt.color = Color.red;
            }

            // Only LocalRobot counts as solo, and every other game type is labelled online.
            gameTypeTxt.text = replayInfo.GameType == GameType.LocalRobot ? LocalizationManager.GetString("item_solo") : LocalizationManager.GetString("item_online");

            if (replayInfo.CanReplay)
            {
                // isOnline is the same LocalRobot test inverted, so the scene gets the same
                // solo/online split as the label.
                replayBtn.AddClickListener(() => OnReplayBtnClick(replayInfo.ReplayId, replayInfo.GameType != GameType.LocalRobot));
            }
            else
            {
                // No listener is added, and the button is shown disabled.
                replayBtn.ChangeStatus(BtnStatus.Disable);
            }

            timeTxt.text = GameUtil.TimestampToStr(replayInfo.Timestamp);
        }

        private void OnReplayBtnClick(int repId, bool isOnline)
        {
            LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>
            {
                {"stageId", 0},
                {"gameType", GameType.Replay},
                {"replayId", repId},
                {"isOnline", isOnline}
            });
        }
    }
}
