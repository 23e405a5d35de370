/*
 * Runs tasks one by one. Each event of the given type that reaches this list's own listener object
 * ends the current task, and the listener is destroyed when the list finishes.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

namespace Managers
{
    public class EventTaskList<T> : GameTaskList<T>
    {
        private GameObject listener;

        public EventTaskList(List<T> taskList, int eventType, UnityAction callback) : base(taskList, callback)
        {
            listener = GameObjectManager.CreateGameObject("EventTaskListListener");
            EventManager.GetInst().ListenEvent(listener, eventType, EventTaskFinish);
        }

        protected override void TaskFinish0()
        {
            GameObjectManager.DestroyGameObject(listener);
        }

        private void EventTaskFinish(Dictionary<string, object> param)
        {
            OneTaskFinish();
        }
    }
}
