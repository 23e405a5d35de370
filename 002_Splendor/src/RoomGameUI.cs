/*
 * Sets up a local room against robots. Slot 0 holds the player, marked ready, and slot 1 gets a
 * random robot at start. Slots raise ClickAddPlayer and ClickKickPlayer events with their index,
 * which add a robot to that slot or empty it. robotIds runs parallel to playerItems and holds each
 * slot's robot config id, or 0. StartGame counts occupied slots, looks up the offline stage config
 * for that player count and loads GameScene in LocalRobot mode with the robot ids.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class RoomGameUI : AbstractUI
    {
        [SerializeField] private List<RoomPlayerItem> playerItems;
        [SerializeField] private Button startBtn;
        [SerializeField] private Button backBtn;
        [SerializeField] private GridLayoutGroup layoutGroup;

        protected override void InitComponent0()
        {
            startBtn.onClick.AddListener(()=>StartGame());
            backBtn.onClick.AddListener(()=>UIManager.GetInst().CloseUI());
        }

        public override void ResetStatus()
        {
            // Init0 rebuilds robotIds with one Add per slot, so the list must be cleared first or
            // its indexes would no longer line up with the slots. Slot 0, the player, is left as
            // it is.
            robotIds.Clear();
            playerItems[1].ChangeToEmpty();
            playerItems[2].ChangeToEmpty();
            playerItems[3].ChangeToEmpty();
        }

        private List<int> robotIds = new List<int>();

        public override void Init0(Dictionary<string, object> param)
        {
            PlayerInfo player = param["playerInfo"] as PlayerInfo;

            var gamePlayerInfo = new GamePlayerInfo();
            gamePlayerInfo.Ready = true;
            gamePlayerInfo.PlayerInfo = player;

            foreach (var item in playerItems)
            {
                item.Init(param);
                
                robotIds.Add(0);
            }

            playerItems[0].SetPlayerInfo(gamePlayerInfo, false);
            CreateRobot(1);
            
            EventManager.GetInst().ListenEvent(gameObject, SplendorGameEvent.ClickAddPlayer, eventParam =>
            {
                int index = (int)eventParam["idx"];
                CreateRobot(index);
            });

            EventManager.GetInst().ListenEvent(gameObject, SplendorGameEvent.ClickKickPlayer, eventParam =>
            {
                int index = (int)eventParam["idx"];
                // Kicking only empties the slot, and robotIds keeps the old id, so that robot
                // stays out of later random picks until the slot is refilled.
                playerItems[index].ChangeToEmpty();
            });
        }

        private void StartGame()
        {
            int playerNum = 0;
            List<int> gameRobotIds = new List<int>();
            int index = 0;
            foreach (var item in playerItems)
            {
                // index follows the slot so robotIds[index] matches the item. For example, the
                // player plus robots in slots 1 and 3 gives playerNum 3 and two robot ids, while
                // the empty slot 2 contributes nothing.
                if (item.HavePlayer)
                {
                    playerNum++;
                    if (item.IsRobot)
                    {
                        gameRobotIds.Add(robotIds[index]);
                    }
                }

                ++index;
            }
            
            var config = StageConfig.findOne(new Dictionary<string, object>
            {
                {"playerNum", playerNum},
                {"online", false}
            });

            LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>
            {
                {"stageId", config.id},
                {"gameType", GameType.LocalRobot},
                {"gameRobotIds", gameRobotIds},
            });
        }
        
        /// <summary>
        /// Picks a robot not already placed in any slot. Ids present in robotIds are removed from
        /// the full config list, iterating backwards so that RemoveAt does not skip entries, and
        /// then one of the remaining robots is chosen at random.
        /// </summary>
        public void CreateRobot(int idx)
        {
            var gamePlayerInfo = new GamePlayerInfo();
            gamePlayerInfo.PlayerInfo = new PlayerInfo();
            
            var robots = RobotConfig.findAll(new Dictionary<string, object>());
            
            for (int i = robots.Count - 1; i >= 0; --i)
            {
                if (robotIds.Contains(robots[i].id))
                {
                    robots.RemoveAt(i);
                }
            }

            var randRobot = robots[Random.Range(0, robots.Count)];
            var robotId = randRobot.id;
            
            gamePlayerInfo.PlayerInfo.PlayerName = randRobot.name;
            gamePlayerInfo.PlayerInfo.Avatar = randRobot.avatar;

            // Recording the id here keeps this robot out of the pool for the next CreateRobot
            // call.
            robotIds[idx] = robotId;
            
            playerItems[idx].SetPlayerInfo(gamePlayerInfo, true);
        }
    }
}
