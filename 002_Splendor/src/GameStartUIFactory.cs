/*
 * Reports the bundle splendor.ab and the UI name GameStartUI as this factory's answers for the
 * start screen.
 */
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class GameStartUIFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "GameStartUI";
        }
    }
}
