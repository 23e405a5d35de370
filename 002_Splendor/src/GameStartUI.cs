/*
 * Start screen where the player picks single or multi play and a table size, then GameScene is
 * loaded. areas holds the three panels in a fixed order, and ChangeArea passes an index into it to
 * GameUtil.ChangeSubUiVisable. The single-play buttons load a local robot game at once. The multi
 * two-player button waits for the server's StartNotify before loading.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseUI;
using UnityEngine.UI;
using Managers;
using Nice.Proto;
using Util;
using static Managers.NetManager;

namespace Splendor
{
    public class GameStartUI : AbstractUI
    {

        [SerializeField] private GameObject btns;
        [SerializeField] private GameObject singleArea;
        [SerializeField] private GameObject multiArea;

        [SerializeField] private Button singleBtn;
        [SerializeField] private Button multiBtn;

        [SerializeField] private Button singleTwoBtn;
        [SerializeField] private Button singleThreeBtn;

        [SerializeField] private Button multiTwoBtn;
        [SerializeField] private Button multiThreeBtn;

        private GameObject[] areas;

        public override void Init0(Dictionary<string, object> param)
        {
            // A TapLoginReq with no fields set is sent as soon as the screen opens.
            NetManager.WriteProto(ProtoMessageID.TapLoginReq, new TapLoginReq());
            // ChangeArea's index refers to this order: 0 mode buttons, 1 single panel, 2 multi
            // panel.
            areas = new GameObject[3];
            areas[0] = btns;
            areas[1] = singleArea;
            areas[2] = multiArea;
            singleBtn.onClick.AddListener(() => {
                ChangeArea(1);
            });
            multiBtn.onClick.AddListener(() =>
            {
                ChangeArea(2);
            });
            singleTwoBtn.onClick.AddListener(() => {
                // Stage 101 with one robot id; the three-player button below uses stage 102 with
                // two.
                Managers.LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object> { { "stageId", 101 }, { "gameType", GameType.LocalRobot }, { "gameRobotIds", new List<int> { 1 } } });
            });
            singleThreeBtn.onClick.AddListener(() => {
                Managers.LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object> { { "stageId", 102 }, { "gameType", GameType.LocalRobot }, { "gameRobotIds", new List<int> { 1, 2 } } });
            });          
            multiTwoBtn.onClick.AddListener(() => {
                // The StartNotify listener is registered before StartGameReq is written, so a
                // notify that arrives right after the request is not missed. The game it loads is
                // LocalRobot on stage 103 with robot 1.
                EventManager.GetInst().ListenNetEvent(gameObject, ProtoMessageID.StartNotify, EmptyNotify.Parser, (msg) => {
                    Managers.LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object> {
                        { "gameType", GameType.LocalRobot }, { "gameRobotIds", new List<int> { 1 } },
                        { "stageId", 103
                        }
                    });
                });
                Managers.NetManager.WriteProto(ProtoMessageID.StartGameReq, new StartGameReq());
            });
        }

        public void ChangeArea(int areaIdx)
        {
            GameUtil.ChangeSubUiVisable(areas, areaIdx);
        }
    }
}
