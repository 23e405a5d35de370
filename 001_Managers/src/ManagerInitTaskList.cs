/*
 * Two event-driven lists over managers: one calls Initialize on each manager, the other calls
 * PreInitialize. Each list moves on to the next manager only when an event of its configured type
 * arrives, so a manager that never raises that event stalls the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Managers
{
    public class ManagerInitTaskList : EventTaskList<IManager>
    {
        public ManagerInitTaskList(List<IManager> taskList, int eventType, UnityAction callback) : base(taskList, eventType, callback)
        {
        }

        protected override void ExecuteTask(IManager task)
        {
            task.Initialize();
        }
    }
    
    public class ManagerPerInitTaskList : EventTaskList<IManager>
    {
        public ManagerPerInitTaskList(List<IManager> taskList, int eventType, UnityAction callback) : base(taskList, eventType, callback)
        {
        }

        protected override void ExecuteTask(IManager task)
        {
            task.PreInitialize();
        }
    }
}
