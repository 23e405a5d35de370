/*
 * Builds the replay list by merging replays saved on this device with those the server returns.
 * Init0 loads the LocalReplay index and then each listed replay by its id. When offline it shows
 * only those; otherwise it sends ReplayRecordsReq, and ReplayRecordsCallback appends the server's
 * entries before showing the list. LoadReplays sorts newest first and creates one ReplayItem per
 * entry under replayContent. ResetStatus destroys those rows and clears items so that reopening
 * the popup does not duplicate entries.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    public class ReplayPopup : BasePopup
    {
        [SerializeField] private GameObject replayContent;

        public override void ResetStatus()
        {
            base.ResetStatus();

            foreach (Transform child in replayContent.transform)
            {
                Destroy(child.gameObject);
            }
            items.Clear();
        }

        private List<GameReplayInfo> items = new List<GameReplayInfo>();

        public override void Init0(Dictionary<string, object> param)
        {
            LocalReplay localReplay = new LocalReplay();
            if (DataManager.GetInst().LoadLocal(out localReplay))
            {
                foreach (var repId in localReplay.RepId)
                {
                    GameReplayInfo replayInfo = new GameReplayInfo();
                    // An id listed in the index whose own record fails to load is skipped rather
                    // than added.
                    if (DataManager.GetInst().LoadLocal(repId.ToString(), out replayInfo))
                    {
                        items.Add(replayInfo);
                    }
                }
            }

            if (!NetManager.Connected())
            {
                LoadReplays(items);
                return;
            }
            
            NetManager.WriteProto(ProtoMessageID.ReplayRecordsReq, new ReplayRecordsReq(), ReplayRecordsCallback);
        }

        private void ReplayRecordsCallback(ServerMessage serverMessage)
        {
            var replayRecordsResp = ReplayRecordsResp.Parser.ParseFrom(serverMessage.MsgBody);
            foreach (var replayInfo in replayRecordsResp.ReplayInfos)
            {
                items.Add(replayInfo);
            }
            
            LoadReplays(items);
        }

        /// <summary>
        /// The items parameter shadows the field, but both callers pass the field, so the sort
        /// reorders the popup's own list in place.
        /// </summary>
        private void LoadReplays(List<GameReplayInfo> items)
        {
            // The sort is descending by Timestamp: with entries at 100 and 200, the 200 entry is
            // created first and appears at the top.
            items.Sort((a, b) =>
            {
                if(a.Equals(b))return 0;
                return a.Timestamp > b.Timestamp ? -1 : 1;
            });

            foreach (var item in items)
            {
                UIManager.GetInst().CreateUIItem<ReplayItem>("mainmenu.ab", "ReplayItem", replayContent, new Dictionary<string, object>
                {
                    {"replayInfo", item}
                });
            }
        }
    }
}
