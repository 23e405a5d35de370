// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences that run over the engine's simulated time.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Two of DOTween's eases only; Evaluate treats every value but Linear as OutQuad, which is
    /// also the default ease set on each Tween.
    /// </summary>
    public enum Ease
    {
        Linear, OutQuad
    }

    /// <summary>
    /// DOTween's Incremental loop type is missing here.
    /// </summary>
    public enum LoopType
    {
        Restart, Yoyo
    }

    /// <summary>
    /// DOTween's WorldAxisAdd and LocalAxisAdd rotate modes are missing here.
    /// </summary>
    public enum RotateMode
    {
        Fast, FastBeyond360
    }

    /// <summary>A tween or sequence; positions are seconds since it began playing, its delay included.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal float elapsed;
        internal int bornFrame;

        internal bool Alive => !completed && !killed;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        /// <summary>Length of one loop, without delay.</summary>
        internal abstract float Duration { get; }

        internal float FullDuration => delay + (loops < 0 ? float.PositiveInfinity : Duration * loops);

        /// <summary>Moves the tween to position t, completing it when t reaches its full duration.</summary>
        internal abstract void Goto(float t);

        /// <summary>Jumps to the end and completes; infinite loops are only killed.</summary>
        internal virtual void ForceComplete()
        {
            if (loops < 0)
            {
                Kill();
                return;
            }
            Goto(FullDuration);
            if (Alive)
            {
                Complete();
            }
        }

        internal void Complete()
        {
            completed = true;
            TweenManager.Remove(this);
            onComplete?.Invoke();
        }

        internal void Kill()
        {
            killed = true;
            TweenManager.Remove(this);
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                default:
                    return 1 - MathF.Pow(1 - p, 2);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>Runs appended tweens one after another, joined ones alongside, and callbacks at their place; a sequence plays once (its loops are not used).</summary>
    public sealed class Sequence : Tween
    {
        private class Entry
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float duration;
        private float lastPosition;

        internal Sequence()
        {
            TweenManager.Add(this);
        }

        internal override float Duration => duration;

        internal void Insert(float position, Tween tween, bool setLast)
        {
            TweenManager.Remove(tween);
            if (tween.loops < 0)
            {
                tween.loops = 1;
            }
            entries.Add(new Entry { position = position, tween = tween });
            if (setLast)
            {
                lastPosition = position;
            }
            duration = Math.Max(duration, position + tween.FullDuration);
        }

        internal void AppendTween(Tween tween) => Insert(duration, tween, true);

        internal void JoinTween(Tween tween) => Insert(lastPosition, tween, false);

        internal void AddInterval(float interval)
        {
            lastPosition = duration;
            duration += interval;
        }

        internal void AddCallback(TweenCallback callback)
        {
            entries.Add(new Entry { position = duration, callback = callback });
        }

        internal override void Goto(float t)
        {
            t -= delay;
            if (t < 0 || !Alive)
            {
                return;
            }
            started = true;
            for (int i = 0; i < entries.Count; i++)
            {
                Entry e = entries[i];
                if (e.callback != null)
                {
                    if (!e.fired && t >= e.position)
                    {
                        e.fired = true;
                        e.callback();
                    }
                }
                else if (e.tween.Alive)
                {
                    if (e.tween.TargetGone)
                    {
                        e.tween.Kill();
                    }
                    else
                    {
                        e.tween.Goto(t - e.position);
                    }
                }
                if (!Alive)
                {
                    return;
                }
            }
            if (t >= duration)
            {
                Complete();
            }
        }

        internal IEnumerable<Tween> Children()
        {
            foreach (Entry e in entries)
            {
                if (e.tween != null)
                {
                    yield return e.tween;
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    using DG.Tweening.Plugins.Options;

    /// <summary>A tweener over one value read by a getter and written by a setter.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> getter;
        private readonly Action<T1> setter;
        private readonly Func<T1, T1, float, T1> lerp;
        private readonly T1 endValue;
        private readonly float duration;
        private T1 startValue;

        internal TweenerCore(object target, Func<T1> getter, Action<T1> setter, T1 endValue, float duration, Func<T1, T1, float, T1> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            TweenManager.Add(this);
        }

        internal override float Duration => duration;

        internal override void Goto(float t)
        {
            t -= delay;
            if (t < 0 || !Alive)
            {
                return;
            }
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            if (loops >= 0 && t >= duration * loops)
            {
                bool atStart = loopType == LoopType.Yoyo && loops % 2 == 0;
                setter(atStart ? startValue : endValue);
                Complete();
                return;
            }
            float cycles = duration > 0 ? t / duration : 1;
            int loop = (int)cycles;
            float frac = cycles - loop;
            if (duration <= 0)
            {
                loop = 0;
                frac = 1;
            }
            float p;
            switch (loopType)
            {
                case LoopType.Yoyo:
                    p = loop % 2 == 0 ? Evaluate(ease, frac) : Evaluate(ease, 1 - frac);
                    break;
                default:
                    p = Evaluate(ease, frac);
                    break;
            }
            setter(lerp(startValue, endValue, p));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }
}
