/*
 * Test scene that loads the local replay list and, for each id in it, loads that replay's saved
 * data and writes it to the log.
 */
using System.Collections.Generic;
using Managers;
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    public class ReplayTest : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            var localReplay = new LocalReplay();
            DataManager.GetInst().Load(typeof(LocalReplay), LocalReplay.Parser, ref localReplay);
            Debug.Log(localReplay);
            foreach (var repId in localReplay.RepId)
            {
                var gameReplay = new Nice.Proto.GameReplay();
                // Each replay is loaded under its id converted to a string, into a fresh
                // GameReplay instance.
                DataManager.GetInst().Load($"{repId}", typeof(Nice.Proto.GameReplay), Nice.Proto.GameReplay.Parser, ref gameReplay);
                Debug.Log(gameReplay);
            }
        }
    }
}
