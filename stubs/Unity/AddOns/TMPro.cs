// Stand-in for TextMesh Pro (TMPro): texts with their link tags, input fields and dropdowns.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex LinkTag = new Regex("<link=\"?([^\">]*)\"?>");

        private string m_text = "";
        private TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value;
                m_textInfo = null;
            }
        }

        /// <summary>Lists the link tags of the text in order.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null)
                {
                    List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
                    foreach (Match m in LinkTag.Matches(m_text ?? ""))
                    {
                        links.Add(new TMP_LinkInfo(m.Groups[1].Value));
                    }
                    m_textInfo = new TMP_TextInfo { linkInfo = links.ToArray() };
                }
                return m_textInfo;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
    }

    public struct TMP_LinkInfo
    {
        private readonly string linkId;

        internal TMP_LinkInfo(string linkId)
        {
            this.linkId = linkId;
        }

        public string GetLinkID() => linkId;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// No text is laid out here, so the position picks the link by index: (int)position.x when that is a
        /// valid index into text.textInfo.linkInfo, else -1. The host picks a link by setting Input.mousePosition.x.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            int index = (int)position.x;
            return index >= 0 && index < text.textInfo.linkInfo.Length ? index : -1;
        }
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>Raised only by the host, when an edit ends.</summary>
        public OnChangeEvent onEndEdit { get; set; } = new OnChangeEvent();

        /// <summary>Raises onValueChanged when it changes.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text)
                {
                    return;
                }
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>
        /// As in Unity: ignored when unchanged or when there are no options, else clamped to the options
        /// and onValueChanged raised with the clamped value.
        /// </summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0)
                {
                    return;
                }
                m_Value = Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts)
            {
                options.Add(new OptionData(t));
            }
        }
    }
}
