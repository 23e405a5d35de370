/*
 * Groups UIAnimations that start together and counts their finish reports before ending itself.
 */
using System.Collections.Generic;

namespace BaseUI
{
    /// <summary>
    /// Starts all its sub animations together and finishes when each of them, with its SetNextAni
    /// chain, has finished.
    /// </summary>
    public class CombineUIAnimation : UIAnimation
    {
        private readonly List<UIAnimation> subAnis = new List<UIAnimation>();
        private int finishCount;

        public CombineUIAnimation(UIItem ui, int priority) : base(ui, priority)
        {
        }

        public void AddSubAni(UIAnimation ani)
        {
            // With parent set, the sub chain's last AniFinish calls SubAniFinish instead of
            // releasing the UI's queue.
            ani.parent = this;
            subAnis.Add(ani);
        }

        public override void PlayAni0()
        {
            finishCount = 0;
            if (subAnis.Count == 0)
            {
                AniFinish();
                return;
            }
            // A copy is iterated, so AddSubAni during a sub's start cannot break the loop; the
            // counter reset above allows replay.
            foreach (UIAnimation ani in subAnis.ToArray())
            {
                ani.StartAni(null);
            }
        }

        internal void SubAniFinish()
        {
            finishCount++;
            // For example, with three subs AniFinish runs on the third report.
            if (finishCount == subAnis.Count)
            {
                AniFinish();
            }
        }
    }
}
