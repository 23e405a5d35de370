/*
 * Reports the bundle splendor.ab and the UI name ChapterUI as this factory's answers for the
 * chapter screen.
 */
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class ChapterUIFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "ChapterUI";
        }
    }
}
