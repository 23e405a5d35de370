/*
 * An animation step that switches the match popup to its matching view, then passes itself with
 * 0.5 seconds to the popup's WaitSubAniFinish.
 */
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class StartMatchAni : UIAnimation
    {
        public StartMatchAni(MatchPopup ui) : base(ui)
        { 
        }

        public override void PlayAni0()
        {
            MatchPopup popup = GetUi<MatchPopup>();
            popup.ShowMatching();
            popup.WaitSubAniFinish(0.5f, this);
        }

        
    }

}
