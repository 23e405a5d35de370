// Stand-in for the Unity engine (UnityEngine): assets (sprites, audio clips, materials) and plain components (audio source, canvas group, camera).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder with a name.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A blank placeholder with a name; every clip lasts one second.</summary>
    public class AudioClip : Object
    {
        public float length => 1f;
    }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            return floats.TryGetValue(propertyName, out float value) ? value : 0f;
        }
    }

    /// <summary>Plays nothing; isPlaying lasts clip.length of simulated time (forever when looping).</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private double playStart;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying => playing && clip != null && (loop || Time.now - playStart < clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            playStart = Time.now;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }

    public class Camera : Behaviour
    {
    }
}
