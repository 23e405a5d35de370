// Stand-in for Text Animator (Febucci.UI.Core): a typewriter that reveals a text over simulated time.
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI.Core
{
    public abstract class TypewriterCore : MonoBehaviour
    {
        /// <summary>Simulated seconds per shown character; tags show at once.</summary>
        private const float CharDelay = 0.02f;

        public UnityEvent onTextShowed = new UnityEvent();

        private int run;

        /// <summary>Writes the text into this object's TMP_Text (added if missing) character by character, then raises onTextShowed.</summary>
        public void ShowText(string text)
        {
            TMP_Text target = GetComponent<TMP_Text>();
            if (target == null)
            {
                target = gameObject.AddComponent<TextMeshProUGUI>();
            }
            run++;
            StartCoroutine(Type(target, text ?? "", run));
        }

        private IEnumerator Type(TMP_Text target, string text, int myRun)
        {
            target.text = "";
            for (int shown = 0; shown < text.Length;)
            {
                yield return new WaitForSeconds(CharDelay);
                if (myRun != run)
                {
                    yield break;
                }
                int close = text[shown] == '<' ? text.IndexOf('>', shown) : -1;
                shown = close >= 0 ? close + 1 : shown + 1;
                target.text = text.Substring(0, shown);
            }
            onTextShowed.Invoke();
        }
    }

    public class TypewriterByCharacter : TypewriterCore
    {
    }
}
