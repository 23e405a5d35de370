/*
 * One row of the end-of-game list. It shows a player's name, score and avatar. For ranks 1 to 3 it
 * loads the sprite "Medal_" plus the rank, so rank 2 loads "Medal_2". For any higher rank the
 * medal is hidden.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using Nice.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace Splendor
{
    public class GameEndPlayerItem : UIItem
    {
        [SerializeField] private Image avatar;
        [SerializeField] private Image medal;
        [SerializeField] private TMP_Text playerName;
        [SerializeField] private TMP_Text score;

        public override void Init0(Dictionary<string, object> param)
        {
            GamePlayerInfo gamePlayerInfo = (GamePlayerInfo)param["gamePlayerInfo"];

            int rank = (int)param["rank"];

            playerName.text = gamePlayerInfo.PlayerInfo.PlayerName;
            score.text = gamePlayerInfo.Score.ToString();
            avatar.sprite = GameObjectManager.LoadSprite("avatar.ab",
                gamePlayerInfo.PlayerInfo.Avatar);
            if (rank <= 3)
            {
                medal.sprite = GameObjectManager.LoadSprite("splendor.ab", "Medal_" + rank);
            }
            else
            {
                medal.gameObject.SetActive(false);
            }
        }


    }
}
