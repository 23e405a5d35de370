/*
 * Wraps a Button and its label so that added listeners are gated by a BtnStatus checked at click
 * time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BaseUI
{
    /// <summary>
    /// A button with a label; clicks are ignored while its status is Disable.
    /// </summary>
    public class BaseBtn : UIItem
    {
        [SerializeField] private Button btn;
        [SerializeField] private TMP_Text txt;
        private BtnStatus status = BtnStatus.Highlight;

        private Button GetBtn()
        {
            Button own = GetComponent<Button>();
            // A Button on this GameObject wins over the serialized btn field.
            return own != null ? own : btn;
        }

        public void AddClickListener(UnityAction cb)
        {
            GetBtn().onClick.AddListener(() =>
            {
                // Status is read at click time, so listeners added before a ChangeStatus(Disable)
                // are blocked too.
                if (status != BtnStatus.Disable)
                {
                    cb();
                }
            });
        }

        public void RemoveAllListeners()
        {
            // UnityEvent.RemoveAllListeners drops runtime listeners, including every wrapper added
            // by AddClickListener.
            GetBtn().onClick.RemoveAllListeners();
        }

        public void ChangeTxt(string text)
        {
            txt.text = text;
        }

        public void ChangeStatus(BtnStatus status)
        {
            this.status = status;
            GetBtn().interactable = status != BtnStatus.Disable;
        }
    }
}
