/*
 * Base class for managers with two start phases. PreInitialize and Initialize each open a timing
 * record named after the concrete type and run an overridable coroutine. That coroutine must end
 * by calling PreInitializeFinish or InitializeFinish, which closes the record and dispatches
 * ManagerPreInitFinish or ManagerInitFinish.
 */
using System.Collections;
using UnityEngine;
using Util;

namespace Managers
{
    public abstract class IManager:MonoBehaviour
    {
        public void PreInitialize()
        {
            TimeRecorder.CreateRecord(this.GetType().Name+" PreInitialize");
            StartCoroutine(PreInitialize0());
        }

        public void Initialize()
        {
            TimeRecorder.CreateRecord(this.GetType().Name+" Initialize");
            StartCoroutine(Initialize0());
        }

        public virtual IEnumerator PreInitialize0()
        {
            yield return 0;
            PreInitializeFinish();
        }

        /// <summary>
        /// An override that never calls InitializeFinish never dispatches ManagerInitFinish.
        /// </summary>
        public virtual IEnumerator Initialize0()
        {
            yield return 0;
            InitializeFinish();
        }

        protected void PreInitializeFinish()
        {
            TimeRecorder.RecordEnd(this.GetType().Name+" PreInitialize");
            GameManager.GetEventManager().DispatchEvent(EventType.ManagerPreInitFinish);
        }
        
        protected void InitializeFinish()
        {
            TimeRecorder.RecordEnd(this.GetType().Name+" Initialize");
            GameManager.GetEventManager().DispatchEvent(EventType.ManagerInitFinish);
        }
    }
}
