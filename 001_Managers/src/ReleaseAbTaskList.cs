/*
 * Releases asset bundles by starting GameObjectManager's ReleaseAb coroutine for each name. A task
 * counts as done only when a ReleaseAbFinish event reaches the listener.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using UnityEngine;

namespace Managers
{
    public class ReleaseAbTaskList: CoroutineTaskList<string>
    {
        public ReleaseAbTaskList(List<string> taskList, UnityAction callback, int coroutineCount = 1)
            : base(taskList, callback, coroutineCount)
        {
            // Each such event finishes one task, whichever release raised it, so the counts match
            // only if every release raises exactly one event.
            EventManager.GetInst().ListenEvent(listener, EventType.ReleaseAbFinish, ReleaseFinish);
        }

        protected override IEnumerator CoroutineExecute(string asset)
        {
            yield return 0;

            listener.StartCoroutine(GameObjectManager.GetInst().ReleaseAb(asset));
        }

        private void ReleaseFinish(Dictionary<string, object> param)
        {
            OneTaskFinish();
        }
    }
}
