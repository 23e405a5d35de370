/*
 * Fills a popup with one clickable image per avatar config, ordered by ascending id, and reports
 * the chosen avatar. Init0 creates the entries under content, and ResetStatus destroys them. A
 * click logs the avatar's path, dispatches AvatarChanged with that path under the key
 * "avatarPath", and closes the popup through UIManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Managers;
using Configs;
using Util;

namespace Splendor
{
    public class AvatarPopup : BasePopup
    {
        [SerializeField] private GameObject content;

        public override void ResetStatus()
        {
            // Entries from an earlier showing are removed, so a reopened popup does not list them
            // twice.
            foreach (Transform child in content.transform)
            {
                Destroy(child.gameObject);
            }
        }

        public override void Init0(Dictionary<string, object> param)
        {
            var avatars = AvatarConfig.findAll(new Dictionary<string, object>());
            // Sorts by ascending id: the comparer is negative when a.id is smaller, so ids 3 and 1
            // give 3 - 1 = 2 and 1 goes first.
            avatars.Sort((AvatarConfig a, AvatarConfig b) => {
                return a.id - b.id;
            });
            foreach (var avatar in avatars)
            {
                // Copied into a local that the click lambda captures, so each button reports its
                // own avatar's path.
                var avatarPath = avatar.path;
                LogUtil.Log(avatarPath, "AvatarPopup");
                var avatarGameObject = new GameObject(string.Format("Avatar_{0}", avatar.id));
                avatarGameObject.transform.SetParent(content.transform);
                var image = avatarGameObject.AddComponent<Image>();
                image.transform.localScale = Vector3.one;
                image.sprite = GameObjectManager.LoadSprite("avatar.ab", avatar.path);
                var button = avatarGameObject.AddComponent<Button>();
                button.onClick.AddListener(
                    () => {
                        ChooseAvatar(avatarPath);
                    }
                    );
            }
        }

        private void ChooseAvatar(string avatarPath)
        {
            LogUtil.Log("pick " + avatarPath, "AvatarPopup");
            EventManager.GetInst().DispatchEvent(GameEventType.AvatarChanged, new Dictionary<string, object> {
                    { "avatarPath", avatarPath }
            });
            UIManager.GetInst().ClosePopup(this);
        }
    }
}
