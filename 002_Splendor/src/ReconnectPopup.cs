/*
 * Asks the player whether to rejoin a game still running on the server, and both buttons send a
 * TryReconnectReq carrying the choice. Declining closes the popup without waiting for a reply.
 * Accepting registers DoReconnect as the response handler, which parses the returned game state
 * and loads GameScene in Restore mode with it.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    public class ReconnectPopup : BasePopup
    {
        [SerializeField] private BaseBtn confirmBtn;
        [SerializeField] private BaseBtn cancelBtn;

        public override void Init0(Dictionary<string, object> param)
        {
            confirmBtn.AddClickListener(Reconnect);
            cancelBtn.AddClickListener(NotReconnect);
        }

        private void NotReconnect()
        {
            NetManager.WriteProto(ProtoMessageID.TryReconnectReq, new TryReconnectReq
            {
                Reconnect = false
            });
            
            UIManager.GetInst().ClosePopup(this, PopupAniType.ZoomIn);
        }

        private void Reconnect()
        {
            // Only this path passes a callback, so the scene change waits for the server's
            // TryReconnectResp, and the popup is not closed here.
            NetManager.WriteProto(ProtoMessageID.TryReconnectReq, new TryReconnectReq
            {
                Reconnect = true
            }, DoReconnect);
        }

        private void DoReconnect(ServerMessage msg)
        {
            // The response body carries the saved game, which is converted to SplendorGameInfo
            // before the scene receives it under "gameInfo".
            TryReconnectResp resp = TryReconnectResp.Parser.ParseFrom(msg.MsgBody);
            var gameInfo = SplendorGameInfo.ParseProto(resp.GameInfo);
            LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>
            {
                {"gameType", GameType.Restore},
                {"gameInfo", gameInfo}
            });
        }
    }
}
