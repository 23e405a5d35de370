/*
 * Shows one seat of the local room, switching between an empty area with an add button and an info
 * area with a name, an avatar and a ready frame. The buttons do not change the seat themselves.
 * Instead they dispatch ClickAddPlayer or ClickKickPlayer with the inspector-set idx, and the room
 * responds by calling SetPlayerInfo or ChangeToEmpty. HavePlayer, IsRobot and IsPlayerReady are
 * the state the room reads back.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Splendor
{
    public class RoomPlayerItem : UIItem
    {
        [SerializeField] private GameObject emptyArea;
        [SerializeField] private GameObject infoArea;
        
        [SerializeField] private Button addBtn;
        [SerializeField] private Button kickBtn;
        [SerializeField] private bool canKick;

        [SerializeField] private Image avatar;
        [SerializeField] private TMP_Text nameTxt;
        /// <summary>
        /// idx must equal this item's position in the room's playerItems list, because the room
        /// indexes that list with it.
        /// </summary>
        [SerializeField] private int idx;
        [SerializeField] private Image readyFrame;
        
        public bool HavePlayer { get; set; }
        
        public bool IsRobot { get; set; }
        
        public bool IsPlayerReady { get; set; }

        public override void Init0(Dictionary<string, object> param)
        {
            kickBtn.onClick.AddListener(() =>
            {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.ClickKickPlayer, new Dictionary<string, object>
                {
                    {"idx", idx}
                });
            });

            addBtn.onClick.AddListener(() =>
            {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.ClickAddPlayer, new Dictionary<string, object>
                {
                    {"idx", idx}
                });
            });
        }

        public void ChangeCanKick(bool canKick)
        {
            this.canKick = canKick;
            kickBtn.gameObject.SetActive(canKick);
        }

        public void SetPlayerInfo(GamePlayerInfo playerInfo, bool isRobot)
        {
            HavePlayer = true;
            emptyArea.SetActive(false);
            infoArea.SetActive(true);
            
            // SetPlayerInfo can only hide the kick button; ChangeCanKick is the only place it is
            // shown again.
            if (!canKick)
            {
                kickBtn.gameObject.SetActive(false);
            }

            // Robots count as ready whatever the Ready flag in the passed info says.
            IsPlayerReady = isRobot || playerInfo.Ready;
            readyFrame.gameObject.SetActive(IsPlayerReady);
            IsRobot = isRobot;
            
            // info
            nameTxt.text = playerInfo.PlayerInfo.PlayerName;
            avatar.sprite = GameObjectManager.LoadSprite("avatar.ab", playerInfo.PlayerInfo.Avatar, "Avatar_1");
        }

        public bool IsReady()
        {
            // An empty seat also counts as ready.
            return IsRobot || IsPlayerReady || !HavePlayer;
        }
        
        public void ChangeToEmpty()
        {
            // Only visibility and HavePlayer change. IsRobot and IsPlayerReady keep their last
            // values, which does not affect IsReady because an empty seat already returns true.
            HavePlayer = false;
            emptyArea.SetActive(true);
            infoArea.SetActive(false);
        }
    }
}
