/*
 * Runs a GameTaskList's tasks as Unity coroutines on a listener object made for the list, up to
 * coroutineCount at once. ExecuteTask counts a task as running, and OneTaskFinish uncounts it
 * before the base class starts the next task or finishes. The list is done only when no tasks
 * remain and none are running; the listener object is then destroyed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using UnityEngine;


namespace Managers
{
    public class CoroutineTaskList<T> : GameTaskList<T>
    {
        protected CoroutineListener listener;
        private int _coroutineCount;
        /// <summary>
        /// Tasks started but not yet finished; the finish check waits for this to reach zero.
        /// </summary>
        private int executingTaskCount;
        
        
        public CoroutineTaskList(List<T> taskList, UnityAction callback, int coroutineCount = 1) : base(taskList, callback)
        {
            listener = GameObjectManager.CreateGameObject("CoroutineTaskList").AddComponent<CoroutineListener>();
            _coroutineCount = coroutineCount;
        }

        public override void StartExecute()
        {
            base.StartExecute();
            // The base call has already started one task, so this loop starts coroutineCount - 1
            // more: with 3, tasks run three at a time.
            for (int i = 1; i < _coroutineCount; i++)
            {
                ExecuteNextTask();
            } 
        }
        protected override void ExecuteTask(T task)
        {
            ++executingTaskCount;
            listener.StartCoroutine(CoroutineExecute(task));
        }
        
        protected override void OneTaskFinish()
        {
            --executingTaskCount;
            base.OneTaskFinish();
        }
        
        protected override bool TaskListFinish()
        {
            return base.TaskListFinish() && executingTaskCount == 0;
        }

        protected virtual IEnumerator CoroutineExecute(T task)
        {
            // The default body waits one frame and finishes. An override must call OneTaskFinish
            // itself, or the running count never drops and the list never finishes.
            yield return 0;
            OneTaskFinish();
        }

        protected override void TaskFinish0()
        {
            GameObjectManager.DestroyGameObject(listener.gameObject);
        }
    }
}
