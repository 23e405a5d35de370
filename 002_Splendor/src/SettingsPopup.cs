/*
 * Lets the player pick a language from a dropdown and step the music and sound volumes between 0
 * and 10. The volume text fields hold the current values: each arrow button parses its field,
 * adjusts and clamps the number, writes it back and passes both values to AudioManager.
 * InitComponent0 fills the dropdown from LocalizationTypeConfig and keeps a map from display name
 * to language code. Init0 then selects the current language and loads the volumes. A dropdown
 * change plays a sound and switches the language by code.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using TMPro;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class SettingsPopup : BasePopup
    {
        [SerializeField] private TMP_Dropdown dropdown;
        [SerializeField] private Button voiceLeft;
        [SerializeField] private Button voiceRight;
        [SerializeField] private Button musicLeft;
        [SerializeField] private Button musicRight;
        [SerializeField] private TMP_Text voiceTxt;
        [SerializeField] private TMP_Text musicTxt;

        // name->code
        private Dictionary<string, string> nameToCode = new Dictionary<string, string>();

        /// <summary>
        /// languages keeps config order, so dropdown option i shows languages[i].
        /// </summary>
        private List<string> languages = new List<string>();
        
        protected override void InitComponent0()
        {
            dropdown.onValueChanged.AddListener(OnValueChanged);
            musicLeft.onClick.AddListener(() =>
            {
                // The text field is the only store of the value. For example, music at 0 stays 0
                // after a decrease, and the voice value is re-read from its own text so both
                // values are passed together.
                int newVolume = int.Parse(musicTxt.text);
                newVolume--;
                if (newVolume < 0)
                {
                    newVolume = 0;
                }
                
                musicTxt.text = newVolume.ToString();
                AudioManager.GetInst().SetVolume(newVolume, int.Parse(voiceTxt.text), true);
            });
            
            musicRight.onClick.AddListener(() =>
            {
                int newVolume = int.Parse(musicTxt.text);
                newVolume++;
                // 10 is the top of the range, so pressing up at 10 leaves it at 10.
                if (newVolume > 10)
                {
                    newVolume = 10;
                }
                
                musicTxt.text = newVolume.ToString();
                AudioManager.GetInst().SetVolume(newVolume, int.Parse(voiceTxt.text), true);
            });

            voiceLeft.onClick.AddListener(() =>
            {
                // The voice buttons mirror the music ones, with the two arguments to SetVolume in
                // the same music-then-voice order.
                int newVolume = int.Parse(voiceTxt.text);
                newVolume--;
                if (newVolume < 0)
                {
                    newVolume = 0;
                }
                
                voiceTxt.text = newVolume.ToString();
                AudioManager.GetInst().SetVolume(int.Parse(musicTxt.text), newVolume, true);
            });

            voiceRight.onClick.AddListener(() =>
            {
                int newVolume = int.Parse(voiceTxt.text);
                newVolume++;
                if (newVolume > 10)
                {
                    newVolume = 10;
                }
                
                voiceTxt.text = newVolume.ToString();
                
                AudioManager.GetInst().SetVolume(int.Parse(musicTxt.text), newVolume, true);
            });

            var allLanguage = LocalizationTypeConfig.findAll(new Dictionary<string, object>());
            foreach (var config in allLanguage)
            {
                // A repeated name overwrites the earlier code in the map but is still added to
                // languages, so it appears twice in the dropdown and both entries resolve to the
                // last code.
                nameToCode[config.name] = config.codeFull;
                languages.Add(config.name);
            }
            
            // AddOptions appends to any existing options, so calling it again would list every
            // language a second time.
            dropdown.AddOptions(languages);
        }

        public override void ResetStatus()
        {
        }

        public override void Init0(Dictionary<string, object> param)
        {
            var curLanguage = LocalizationManager.GetInst().CurrentLanguage();
            // CurrentLanguage returns a codeFull, so it is looked up among the codes (kept in the
            // names' order); -1 makes OnValueChanged fall back to the first entry.
            dropdown.value = new List<string>(nameToCode.Values).IndexOf(curLanguage);

            var volume = AudioManager.GetInst().GameVolume();
            musicTxt.text = volume.a.ToString();
            voiceTxt.text = volume.b.ToString();
        }

        private void OnValueChanged(int index)
        {
            // Catches the -1 that Init0 sets when the current code is not in the list, and selects
            // the first language instead.
            if (index < 0)
            {
                index = 0;
                dropdown.value = index;
            }

            AudioManager.GetInst().PlaySound(SoundType.settingChange);
            // The selected option's display text is mapped back to a code through nameToCode, so
            // option texts must match the config names exactly.
            LocalizationManager.GetInst().ChangeLanguage(nameToCode[dropdown.options[index].text]);
        }
    }
}
