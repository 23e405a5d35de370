/*
 * Reports the bundle mainmenu.ab and the UI name LoginUI as this factory's answers for the login
 * screen.
 */
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class LoginUIFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "mainmenu.ab";
        }

        public override string UIName()
        {
            return "LoginUI";
        }
    }
}
