using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// A full-screen UI on UIManager's stack.
    /// </summary>
    public class AbstractUI : UIItem
    {
        [SerializeField] private RectTransform bg;

        public int UiInstId { get; set; }

        /// <summary>
        /// Stretches the UI's background to the given full-screen size.
        /// </summary>
        public void ChangeBgSize(Vector2 size)
        {
            bg.sizeDelta = size;
        }

        /// <summary>
        /// Called when this UI is the top UI again.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
