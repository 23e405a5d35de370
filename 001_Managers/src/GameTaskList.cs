/*
 * Runs a list of tasks one at a time. StartExecute takes one task, subclasses do the work in
 * ExecuteTask, and they report back through OneTaskFinish. That call starts the next task or, once
 * the list is empty, runs the TaskFinish0 hook and then the callback. Tasks are taken from the
 * end, so [a, b, c] runs c, then b, then a.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

namespace Managers
{
    public class GameTaskList<T>
    {
        private List<T> _taskList = new List<T>();
        private UnityAction _callback;

        public GameTaskList(List<T> taskList, UnityAction callback)
        {
            _callback = callback;
            // The caller's list is stored, not copied, so ExecuteNextTask removes items from that
            // same list.
            _taskList = taskList;
        }

        public virtual void StartExecute()
        {
            // An empty list finishes at once, running the cleanup hook and the callback before
            // returning.
            if (TaskListFinish())
            {
                TaskFinish();
                return;
            }
            ExecuteNextTask();
        }

        protected virtual void OneTaskFinish()
        {
            if (TaskListFinish())
            {
                TaskFinish();
            }
            else
            {
                ExecuteNextTask();
            }
        }

        protected void TaskFinish()
        {
            TaskFinish0();
            _callback.Invoke();
        }

        protected virtual void TaskFinish0()
        {
            
        }

        protected virtual bool TaskListFinish()
        {
            return _taskList.Count == 0;
        }

        protected void ExecuteNextTask()
        {
            if (_taskList.Count > 0)
            {
                int index = _taskList.Count - 1;
                T task = _taskList[index];
                _taskList.RemoveAt(index);
                ExecuteTask(task);
            }
            
        }

        protected virtual void ExecuteTask(T task)
        {
            
        }
    }
}
