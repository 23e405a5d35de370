/*
 * End-of-game popup that lists one row per player, in the order of the list it is given. It
 * resizes its body to fit the rows and plays the end sound. It grants experience only when the
 * local player is first and the game is not a replay. Closing it dispatches the exit-game UI event
 * and loads the main scene.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using Button = UnityEngine.UI.Button;

namespace Splendor
{
    public class EndPopup: BasePopup
    {
        [SerializeField] private GameObject content;

        protected override void InitComponent0()
        {
            // The close action is timed under one record name, from dispatching the exit event
            // through starting the main scene load.
            AddCloseEvent(() =>
            {
                TimeRecorder.CreateRecord("EndPopup");
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliExitGameUi);
                LoadSceneManager.GetInst().LoadScene("MainScene");
                TimeRecorder.RecordEnd("EndPopup");
            });
        }


        public override void ResetStatus()
        {
            base.ResetStatus();
            // Rows from an earlier showing are destroyed so that the next Init0 starts from an
            // empty list.
            foreach (Transform t in content.transform)
            {
                Destroy(t.gameObject);
            }
        }

        public override void Init0(Dictionary<string, object> param)
        {
            // Ranks come from list position, so the caller's order decides who is shown first.
            List<GamePlayerInfo> gamePlayerInfos = (List<GamePlayerInfo>)param["gamePlayerInfos"];

            AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "GameEnd", gameObject);

            int gameType = (int)param["gameType"];
            // Zero-based index of the local player; it stays -1 if the player is not in the list,
            // and then no reward is given.
            int playerRank = -1;
            PlayerInfo playerInfo = (PlayerInfo)(DataManager.GetInst().FindCacheData("playerInfo"));

            // Each row gets rank i + 1, so the rows for three players carry ranks 1, 2 and 3.
            for (int i = 0; i < gamePlayerInfos.Count; i++)
            {
                var gamePlayerInfo = gamePlayerInfos[i];
                UIManager.GetInst().CreateUIItem<GameEndPlayerItem>("splendor.ab", "GameEndPlayerItem", content,
                    new Dictionary<string, object>()
                    {
                        {"gamePlayerInfo", gamePlayerInfo},
                        {"rank", i + 1}
                    }, true);

                if (gamePlayerInfo.PlayerInfo.PlayerId == playerInfo.PlayerId)
                {
                    playerRank = i;
                }

            }

            RectTransform contentRect = content.transform.GetComponent<RectTransform>();
            // The layout is rebuilt at once so that contentRect.rect.height already includes the
            // new rows before the body is sized to that height plus 100.
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentRect);
            RectTransform bodyRect = body.GetComponent<RectTransform>();
            bodyRect.sizeDelta = new Vector2(bodyRect.sizeDelta.x, contentRect.rect.height + 100);

            // The task reward is only granted for first place, and never for a watched replay.
            if (playerRank == 0 && gameType != GameType.Replay)
            {
                GlobalEventManager.GetInst().PushLocalEvent(GlobalEventType.addExp, new (){
                    {"exp", 10}
                });            
            }
        }
    }
}
