/*
 * Shows the privacy consent panel until the player accepts it once, then starts the game. Start
 * reads a saved flag: if it is set, Start calls InitGame and removes the panel straight away;
 * otherwise it shows the content and waits for a button. Rejecting quits the app. Confirming saves
 * the flag, so later launches skip the panel.
 */
using Configs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;

namespace Managers
{
    public class PrivacyPolicyPanel : MonoBehaviour
    {
        [SerializeField]
        GameObject content;
        [SerializeField]
        Button rejectBtn;
        [SerializeField]
        Button confirmBtn;
        [SerializeField]
        TMPro.TMP_Text txt;


        // Start is called before the first frame update
        void Start()
        {
            if(PlayerPrefs.GetInt("privacyRead",0) == 1)
            {
                GameManager.instance.InitGame();
                Destroy(this.gameObject);
            }
            else
            {
                content.SetActive(true);
                rejectBtn.onClick.AddListener(OnRejectBtnClick);
                confirmBtn.onClick.AddListener(OnConfirmBtnClick);
            }
        }


        void OnRejectBtnClick()
        {
            // Application.Quit does nothing in the editor.
            Application.Quit();
        }

        void OnConfirmBtnClick()
        {
            PlayerPrefs.SetInt("privacyRead",1);
            GameManager.instance.InitGame();
            Destroy(this.gameObject);
        }
    }
}
