using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// Base of every UI piece: one-time component setup, Init with ResetStatus on reuse, and a queue
    /// of UIAnimations where a blocking animation holds back the ones behind it until it finishes.
    /// </summary>
    public class UIItem : MonoBehaviour
    {
        private bool componentInited;
        private bool inited;
        private readonly Queue<UIAnimation> aniQueue = new Queue<UIAnimation>();
        private UIAnimation blockingAni;
        private bool isPauseAni;
        protected UIAnimation currentAni;

        public RectTransform rectTransform => GetRectTransform();

        public RectTransform GetRectTransform()
        {
            return GetComponent<RectTransform>();
        }

        public void InitComponent()
        {
            if (componentInited)
            {
                return;
            }
            componentInited = true;
            InitComponent0();
        }

        public bool IsComponentInited()
        {
            return componentInited;
        }

        protected virtual void InitComponent0()
        {
        }

        /// <summary>
        /// A reused instance is cleared first: its animation queue and whatever ResetStatus clears.
        /// </summary>
        public void Init(Dictionary<string, object> param)
        {
            if (inited)
            {
                aniQueue.Clear();
                blockingAni = null;
                currentAni = null;
                ResetStatus();
            }
            inited = true;
            Init0(param);
        }

        public virtual void Init0(Dictionary<string, object> param)
        {
        }

        public virtual void ResetStatus()
        {
        }

        public virtual void DoDestroy()
        {
        }

        public void PlayAni(UIAnimation ani)
        {
            aniQueue.Enqueue(ani);
            PlayNextAni();
        }

        public void ChangeIsPauseAni(bool pause)
        {
            isPauseAni = pause;
            PlayNextAni();
        }

        /// <summary>
        /// Calls ani.AniFinish() after the given seconds.
        /// </summary>
        public void WaitSubAniFinish(float seconds, UIAnimation ani)
        {
            StartCoroutine(WaitAniFinish(seconds, ani));
        }

        private IEnumerator WaitAniFinish(float seconds, UIAnimation ani)
        {
            yield return new WaitForSeconds(seconds);
            ani.AniFinish();
        }

        private void PlayNextAni()
        {
            while (!isPauseAni && blockingAni == null && aniQueue.Count > 0)
            {
                UIAnimation ani = aniQueue.Dequeue();
                if (ani.IsBlock)
                {
                    blockingAni = ani;
                }
                currentAni = ani;
                ani.StartAni(ani);
            }
        }

        /// <summary>
        /// Called when the chain started from a queued animation has finished.
        /// </summary>
        internal void AniFinished(UIAnimation queued)
        {
            if (queued == blockingAni)
            {
                blockingAni = null;
                PlayNextAni();
            }
        }
    }
}
