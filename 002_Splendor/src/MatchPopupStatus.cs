/*
 * Enum of three states, matching, matched and option, used by MatchPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BaseUI;
using Managers;

namespace Splendor
{
    public enum MatchPopupStatus
    {
        matching,
        matched,
        option
    }
}
