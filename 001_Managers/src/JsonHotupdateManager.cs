/*
 * Compares local Json config files, named by ConfigManager.ConfigNames, with remote copies. If any
 * changed, ConfigManager reloads its data; otherwise this manager reports that its own
 * initialization has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Managers
{
    public class JsonHotupdateManager:IManager
    {
        public static bool DataChange;
        private CompareLocalAndRemoteTaskList taskList;

        public override IEnumerator Initialize0()
        {
            yield return null;
            taskList = new CompareLocalAndRemoteTaskList("", "Json", new List<string>(ConfigManager.ConfigNames),JsonLoadFinish);
            taskList.StartExecute();
        }

        private void JsonLoadFinish()
        {
            if (taskList.DataChangeList.Count > 0)
            {
                // On this path InitializeFinish is not called here.
                GameManager.instance.GetManager<ConfigManager>(typeof(ConfigManager), true).LoadData();
            }
            else InitializeFinish();
        }
    }
}
