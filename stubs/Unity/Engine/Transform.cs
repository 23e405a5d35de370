// Stand-in for the Unity engine (UnityEngine): the transform hierarchy (positions add up the parent chain; no rotation or scale math).
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Angles are stored exactly as set in this stub, whereas Unity keeps a rotation and reads
        /// angles back in the 0 to 360 range, so a set -90 reads back as 270 there.
        /// </summary>
        public Vector3 localEulerAngles { get; set; }

        /// <summary>World position: the parent's world position plus localPosition.</summary>
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentT != null)
                {
                    t = t.parentT;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException in this stub,
            // where Unity throws its own UnityException for a child out of bounds.
            return children[index];
        }

        /// <summary>A child name or a relative path "a/b"; inactive children included.</summary>
        public Transform Find(string n)
        {
            return FindPath(this, n.Split('/'), 0, false);
        }

        internal static Transform FindPath(Transform t, string[] parts, int index, bool activeOnly)
        {
            if (index == parts.Length)
            {
                return t;
            }
            foreach (Transform child in t.children)
            {
                if (child.name == parts[index] && (!activeOnly || child.gameObject.activeSelf))
                {
                    Transform found = FindPath(child, parts, index + 1, activeOnly);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Engine.SetParent(this, p, worldPositionStays);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            List<GameObject> siblings = Siblings();
            siblings.Remove(gameObject);
            siblings.Insert(System.Math.Clamp(index, 0, siblings.Count), gameObject);
            if (parentT != null)
            {
                parentT.children.Clear();
                foreach (GameObject go in siblings)
                {
                    parentT.children.Add(go.transform);
                }
            }
            else if (gameObject.inScene)
            {
                Engine.roots.Clear();
                Engine.roots.AddRange(siblings);
            }
        }

        private List<GameObject> Siblings()
        {
            if (parentT == null)
            {
                return gameObject.inScene ? new List<GameObject>(Engine.roots) : new List<GameObject> { gameObject };
            }
            return parentT.children.ConvertAll(t => t.gameObject);
        }

        /// <summary>Iterates a snapshot of the children.</summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>The x and y of localPosition.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>Width and height are sizeDelta, around a centred pivot.</summary>
        public Rect rect => new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
