/*
 * Shows one matched player's avatar and name, and marks their confirm choice with a coloured glow.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class MatchedPlayerInfoItem : UIItem
    {
        [SerializeField] private Image avatar;
        [SerializeField] private Image glow;
        [SerializeField] private TMP_Text namtTxt;

        public override void Init0(Dictionary<string, object> param)
        {
            // The parameters must carry a Nice.Proto.PlayerInfo under "playerInfo"; the avatar
            // sprite is loaded from the avatar bundle by that player's avatar name.
            Nice.Proto.PlayerInfo playerInfo = (Nice.Proto.PlayerInfo)param["playerInfo"];
            avatar.sprite =
                GameObjectManager.LoadSprite("avatar.ab", playerInfo.Avatar);
            namtTxt.text = playerInfo.PlayerName;
        }

        public void ChangeStatus(bool isConfirm)
        {
            // Once a choice arrives the glow stays visible: green for confirm, red otherwise.
            glow.gameObject.SetActive(true);
            if (isConfirm)
            {
                glow.color = Color.green;
            }
            else
            {
                glow.color = Color.red;
            }
        }
    }
}
