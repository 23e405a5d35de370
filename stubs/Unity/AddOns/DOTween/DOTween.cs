// Stand-in for DOTween (DG.Tweening): the DOTween class and the per-frame runner of the live tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static int Kill(object target, bool complete = false) => TweenManager.KillWhere(t => ReferenceEquals(t.target, target), complete);

        /// <summary>True when no tween with finite loops is live (infinite loops never settle and are ignored).</summary>
        public static bool IsSettled()
        {
            // DOTween itself offers no such query. A tween whose target was destroyed also counts
            // as settled here, so the caller can wait until only infinite loops and orphaned
            // tweens remain.
            foreach (Tween t in TweenManager.Active)
            {
                if (t.loops >= 0 && !t.TargetGone)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Keeps the live top-level tweens and advances them once a frame.</summary>
    internal static class TweenManager
    {
        internal static readonly List<Tween> Active = new List<Tween>();
        private static DOTweenComponent runner;

        static TweenManager()
        {
            StandIn.Engine.OnReset += () => Active.Clear();
        }

        internal static void Add(Tween t)
        {
            t.bornFrame = Time.frameCount;
            Active.Add(t);
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
        }

        internal static void Remove(Tween t) => Active.Remove(t);

        /// <summary>Tweens created this frame start on the next one; tweens whose target was destroyed are dropped.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in Active.ToArray())
            {
                if (!t.Alive || t.bornFrame == Time.frameCount)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.Kill();
                    continue;
                }
                t.elapsed += deltaTime;
                t.Goto(t.elapsed);
            }
        }

        internal static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            List<Tween> found = new List<Tween>();
            Collect(Active.ToArray(), match, found);
            foreach (Tween t in found)
            {
                if (!t.Alive)
                {
                    continue;
                }
                if (complete)
                {
                    t.ForceComplete();
                }
                else
                {
                    t.Kill();
                }
            }
            return found.Count;
        }

        private static void Collect(IEnumerable<Tween> tweens, Func<Tween, bool> match, List<Tween> found)
        {
            foreach (Tween t in tweens)
            {
                if (!t.Alive)
                {
                    continue;
                }
                if (match(t))
                {
                    found.Add(t);
                }
                else if (t is Sequence s)
                {
                    Collect(s.Children(), match, found);
                }
            }
        }
    }

    /// <summary>The runner on the "[DOTween]" object.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
