/*
 * Adds no behaviour of its own: passes the UI, animation priority and a true flag to its base.
 */
using BaseUI;
using UnityEngine;
using Configs;
using UnityEngine.Events;
using Util;
using Managers;
using DG.Tweening;

namespace Splendor
{
    public class WaitDialogAni: UIAnimation
    {

        public WaitDialogAni(SplendorGameUI ui): 
            base(ui, UIPriority.Animation, true)
        {

        }

    }
}
