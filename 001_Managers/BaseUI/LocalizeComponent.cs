using Configs;
using TMPro;
using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// Puts the current language's text of its term into the TMP_Text on its GameObject.
    /// </summary>
    public class LocalizeComponent : MonoBehaviour
    {
        [SerializeField] private string term;

        public string GetTerm()
        {
            return term;
        }

        public void Localize(LocalizationTypeConfig language, LocalizationTermConfig termConfig)
        {
            GetComponent<TMP_Text>().text = termConfig.value;
        }
    }
}
