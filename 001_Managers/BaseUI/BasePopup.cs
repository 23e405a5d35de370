using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BaseUI
{
    /// <summary>
    /// A popup: its close control, the animation type it was pushed with, and whether it takes
    /// input while another popup is over it.
    /// </summary>
    public class BasePopup : UIItem
    {
        [SerializeField] protected Button closeBtn;
        [SerializeField] protected GameObject body;

        public PopupAniType AniType { get; set; }

        public void AddCloseEvent(UnityAction cb)
        {
            closeBtn.onClick.AddListener(cb);
        }

        public void SetInteractable(bool interactable)
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = gameObject.AddComponent<CanvasGroup>();
            }
            group.interactable = interactable;
        }

        /// <summary>
        /// What the intro and outro animations move: the body, else the popup itself.
        /// </summary>
        internal Transform AniTarget()
        {
            return body != null ? body.transform : transform;
        }
    }
}
