// Stand-in for Feel (MoreMountains.Feedbacks): a feedback player that waits its delay and duration, then fires its events.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
    }

    [Serializable]
    public class MMF_Feedback
    {
        public float InitialDelay;

        public void SetInitialDelay(float delay)
        {
            InitialDelay = delay;
        }
    }

    public class MMF_Player : MMFeedbacks
    {
        public List<MMF_Feedback> FeedbacksList = new List<MMF_Feedback> { new MMF_Feedback() };

        /// <summary>Simulated seconds the feedbacks take after the first one's initial delay.</summary>
        public float duration = 0.2f;

        /// <summary>Bound by the prefab, e.g. to a Dialog's ShowTxt.</summary>
        public UnityEvent PlayEvents = new UnityEvent();

        public void Initialization()
        {
        }

        /// <summary>Waits the first feedback's initial delay plus duration, invokes PlayEvents, then raises Complete.</summary>
        public void PlayFeedbacks()
        {
            StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            float delay = FeedbacksList.Count > 0 ? FeedbacksList[0].InitialDelay : 0f;
            yield return new WaitForSeconds(delay + duration);
            PlayEvents.Invoke();
            MMFeedbacksEvent.Trigger(this, MMFeedbacksEvent.EventTypes.Complete);
        }
    }

    public struct MMFeedbacksEvent
    {
        public enum EventTypes
        {
            Complete
        }

        public delegate void Delegate(MMFeedbacks source, EventTypes type);

        private static event Delegate OnEvent;

        public static void Register(Delegate callback)
        {
            OnEvent += callback;
        }

        public static void Unregister(Delegate callback)
        {
            OnEvent -= callback;
        }

        public static void Trigger(MMFeedbacks source, EventTypes type)
        {
            OnEvent?.Invoke(source, type);
        }
    }
}
