/*
 * Popup asking the player to confirm leaving a game. Cancel only closes the popup. Confirm sends
 * the exit-game message with an empty request, dispatches the exit-game UI event, then loads the
 * main scene. Init0 needs no parameters.
 */
using System.Collections.Generic;
using BaseUI;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Splendor
{
    public class ExitGamePopup : BasePopup
    {
        [SerializeField] private BaseBtn cancelBtn;
        [SerializeField] private BaseBtn confirmBtn;

        protected override void InitComponent0()
        {
            cancelBtn.AddClickListener(() =>
            {
                UIManager.GetInst().ClosePopup(this);
            });
            
            confirmBtn.AddClickListener(() =>
            {
                NetManager.WriteProto(ProtoMessageID.CltSvrExitGame, new EmptyReq());
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliExitGameUi);
                LoadSceneManager.GetInst().LoadScene("MainScene");
            });
        }

        public override void Init0(Dictionary<string, object> param)
        {

        }
    }
}
