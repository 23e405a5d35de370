/*
 * Picks the UI language and turns terms into text for it. Initialize0 takes the language from the
 * saved preference, or else from the system language, and matches it against the codeFull of a
 * type config row; ChangeLanguage switches to another language later. InstGetString and Localize
 * look terms up for the current language id and share one cache. ChangeLanguage empties that
 * cache, so texts from the old language are not reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BaseUI;
using Configs;

namespace Managers
{
    public class LocalizationManager : IManager
    {
        int currentLanguage;
        LocalizationTypeConfig currentTypeConfig;  

        public override IEnumerator Initialize0()
        {
            yield return 0;
            string language = PlayerPrefs.GetString("language");
            if (string.IsNullOrEmpty(language))
            {
                // Application.systemLanguage.ToString() gives enum names such as "English" or
                // "ChineseSimplified", so codeFull must hold that form to match.
                language = Application.systemLanguage.ToString();
            }
            // A language that no config row names falls back to the row with id 1.
            LocalizationTypeConfig config = LocalizationTypeConfig.findOne(new Dictionary<string, object> { { "codeFull", language } })
                                            ?? LocalizationTypeConfig.findById(1);
            currentTypeConfig = config;
            currentLanguage = config.id;
            InitializeFinish();
        }

        public void ChangeLanguage(string language)
        {
            LocalizationTypeConfig config = LocalizationTypeConfig.findOne(new Dictionary<string, object> { { "codeFull", language } });
            currentTypeConfig = config;
            currentLanguage = config.id;
            // The cache is keyed by term alone, so it must be emptied whenever the language id
            // changes.
            terms.Clear();
            UIManager.GetInst().ChangeLocalization();
            DataManager.GetInst().SetLocalData("language", config.codeFull);
        }

        public string CurrentLanguage()
        {
            return LocalizationTypeConfig.findById(currentLanguage).codeFull;
        }

        public static LocalizationManager GetInst()
        {
            return GameManager.instance.GetManager<LocalizationManager>(typeof(LocalizationManager), true);
        }

        /// <summary>
        /// Caches every lookup, misses included: a term with no row is stored as null and not
        /// queried again until the language changes.
        /// </summary>
        Dictionary<string, LocalizationTermConfig> terms = new Dictionary<string, LocalizationTermConfig>();

        public string InstGetString(string term)
        {
            LocalizationTermConfig config;
            if (!terms.ContainsKey(term))
            {
                config = LocalizationTermConfig.findOne(new Dictionary<string, object> { { "term", term }, { "localizationTypeId", currentLanguage } });
                terms[term] = config;
            }
            else
            {
                config = terms[term];
            }
            // A term with no config row gives the term itself.
            return config != null ? config.value : term;
        }

        public static string GetString(string term)
        {
            return GetInst().InstGetString(term);
        }

        public static void Localize(GameObject gameObject)
        {
            // Passing true includes inactive children, so hidden parts of the UI are localized as
            // well.
            LocalizeComponent[] localizeComponents = gameObject.GetComponentsInChildren<LocalizeComponent>(true);
            foreach (var localizeComponent in localizeComponents)
            {
                GetInst().Localize(localizeComponent);
            }
        }

        public void Localize(LocalizeComponent localize)
        {
            string term = localize.GetTerm();

            LocalizationTermConfig config;
            if (!terms.ContainsKey(term))
            {
                config = LocalizationTermConfig.findOne(new Dictionary<string, object> { { "term", localize.GetTerm() }, { "localizationTypeId", currentLanguage } });
                terms[term] = config;
            }
            else
            {
                config = terms[term];
            }

            // Components whose term has no row are left as they are.
            if (config != null)
            {
                localize.Localize(currentTypeConfig, config);
            }

        }



    }
}
