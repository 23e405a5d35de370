/*
 * Opens a document in the browser when the user clicks a link in the TextMeshPro text on the same
 * GameObject.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Managers
{
    public class LinkClicker : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("OnPointerClick");
            // A null camera suits a Screen Space Overlay canvas. A result of -1 means the pointer
            // is over no link.
            int link = TMP_TextUtilities.FindIntersectingLink(GetComponent<TMP_Text>(), Input.mousePosition, null);
            if (link != -1)
            {
                TMP_LinkInfo linkInfo = GetComponent<TMP_Text>().textInfo.linkInfo[link];
                // Only link IDs "1" and "2" do anything; any other ID is ignored.
                switch (linkInfo.GetLinkID())
                {
                    case "1":
                        //user agreement
                        Application.OpenURL("https://docs.example/WebRes/splendor.txt");
                        break;
                    case "2":
                        //privacy policy
                        Application.OpenURL("https://docs.example/WebRes/splendor.txt");
                        break;
                }
            }
        }
    }
}
