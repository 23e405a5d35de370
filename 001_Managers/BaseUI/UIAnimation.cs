using System.Collections.Generic;
using UnityEngine.Events;

namespace BaseUI
{
    /// <summary>
    /// One step of a UI's animation queue. PlayAni0 plays it and AniFinish ends it: that runs the
    /// finish callback, then the next animation set with SetNextAni, and when the chain is done it
    /// reports to the parent CombineUIAnimation or releases the UI's queue.
    /// </summary>
    public class UIAnimation
    {
        private readonly UnityAction finishCallback;
        private UIAnimation next;
        private UIAnimation queued;
        internal CombineUIAnimation parent;

        public UIItem Ui { get; }
        public Dictionary<string, object> Param { get; }
        internal bool IsBlock { get; }

        public UIAnimation(UIItem ui, int priority = UIPriority.Animation, bool isBlock = true)
        {
            Ui = ui;
            IsBlock = isBlock;
        }

        public UIAnimation(string aniName, int priority, UIItem ui, bool isBlock = false,
            Dictionary<string, object> param = null, UnityAction finishCallback = null)
        {
            Ui = ui;
            IsBlock = isBlock;
            Param = param;
            this.finishCallback = finishCallback;
        }

        public T GetUi<T>() where T : UIItem
        {
            return (T)Ui;
        }

        public void SetNextAni(UIAnimation next)
        {
            this.next = next;
        }

        internal void StartAni(UIAnimation queued)
        {
            this.queued = queued;
            PlayAni0();
        }

        public virtual void PlayAni0()
        {
        }

        public void AniFinish()
        {
            finishCallback?.Invoke();
            if (next != null)
            {
                next.parent = parent;
                next.StartAni(queued);
            }
            else if (parent != null)
            {
                parent.SubAniFinish();
            }
            else
            {
                Ui.AniFinished(queued);
            }
        }
    }
}
