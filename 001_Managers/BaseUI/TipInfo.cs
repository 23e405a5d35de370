using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// A short message; param "info" is its text.
    /// </summary>
    public class TipInfo : UIItem
    {
        [SerializeField] private TMP_Text txt;

        public override void Init0(Dictionary<string, object> param)
        {
            txt.text = (string)param["info"];
        }
    }
}
