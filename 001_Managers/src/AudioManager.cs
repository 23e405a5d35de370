/*
 * Plays game audio through three AudioSource channels and keeps the volume settings. Initialize0
 * builds the bgm, ui and game sources from one prefab and applies the saved volumes. SetVolume
 * scales those volumes and can persist them to PlayerPrefs. PlaySound turns a SoundType into a
 * GameAudio object through GameAudioFactory, which supplies both the channel and a (bundle, clip
 * name) pair. GetAudioClip serves that clip from an in-memory cache keyed "bundle/name", or loads
 * it when the cache has no entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;



namespace Managers
{
    /// <summary>
    /// Asset created from the ScriptableObject/AudioConfig menu that groups clip references
    /// assigned in the inspector: lists for background music and single clips for UI and result
    /// sounds.
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/AudioConfig")]
    public class AudioConfig : ScriptableObject
    {
        [SerializeField]
        public List<AudioClip> battleBgm;

        [SerializeField]
        public List<AudioClip> mainMenuBgm;

       

        [SerializeField]
        public AudioClip clickSound;

        [SerializeField]
        public AudioClip settingSound;

        [SerializeField]
        public AudioClip openUI;

        [SerializeField]
        public AudioClip closeUI;

        [SerializeField]
        public AudioClip openPopup;

        [SerializeField]
        public AudioClip closePopup;

        [SerializeField]
        public AudioClip reward;

        [SerializeField]
        public AudioClip dogComplete;

        [SerializeField]
        public AudioClip win;

        [SerializeField]
        public AudioClip lose;

        [SerializeField]
        public AudioClip overflow;

    }


public class AudioManager : IManager
    {
        /// <summary>
        /// The three channels are instances of the same "AudioSound" prefab. Only bgm loops, and ui
        /// and game share the sound volume.
        /// </summary>
        [SerializeField] private AudioSource bgm;
        [SerializeField] private AudioSource ui;
        [SerializeField] private AudioSource game;

        public override IEnumerator Initialize0()
        {
            // Each source is created as a child of this manager's GameObject, so it is destroyed
            // along with it.
            bgm = GameObjectManager.CreateGameObjectInstance<AudioSource>("base.ab", "AudioSound", gameObject);
            bgm.loop = true;
            ui = GameObjectManager.CreateGameObjectInstance<AudioSource>("base.ab", "AudioSound", gameObject);
            ui.loop = false;
            game = GameObjectManager.CreateGameObjectInstance<AudioSource>("base.ab", "AudioSound", gameObject);
            game.loop = false;
            int music = PlayerPrefs.GetInt("musicVolume", 10);
            int sound = PlayerPrefs.GetInt("soundVolume", 10);
            // needSave is false because the values were just read from PlayerPrefs. A first run,
            // with nothing stored, starts at 10 for both.
            SetVolume(music, sound, false);
            
            yield return 0;
            InitializeFinish();
        }

        /// <summary>
        /// Reads the stored music and sound levels (10 when unset) as a pair, a being music and b
        /// sound. It reads PlayerPrefs, not the live AudioSource volumes.
        /// </summary>
        public Tuple2<int, int> GameVolume()
        {
            int music = PlayerPrefs.GetInt("musicVolume", 10);
            int sound = PlayerPrefs.GetInt("soundVolume", 10);
            return new Tuple2<int, int>(music, sound);
        }

        public void SetVolume(int music, int sound, bool needSave = true)
        {
            // Levels are divided by 10, and music is halved again: music 10 gives bgm 0.5 and
            // music 4 gives 0.2, while sound 7 gives 0.7 on both ui and game.
            bgm.volume = ((float)music) / 10f * 0.5f;
            ui.volume = ((float)sound) / 10f;
            game.volume = ((float)sound) / 10f;
            if (needSave)
            {
                PlayerPrefs.SetInt("musicVolume", music);
                PlayerPrefs.SetInt("soundVolume", sound);
                PlayerPrefs.SetInt("gameVolume", sound);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Clips keyed by BuildClipName, that is "path/name". Putting a clip under an existing key
        /// replaces the old one.
        /// </summary>
        private Dictionary<String, AudioClip> audioClipCache = new Dictionary<string, AudioClip>();

        public void LoadCacheAudioClip(List<String> clipNames)
        {
     
            // CacheAudioLoadFinish runs when this task list completes, and it only dispatches
            // AudioLoadFinish to whoever waits on the load.
            LoadAudioTaskList task = new LoadAudioTaskList(clipNames, CacheAudioLoadFinish, 1);
            task.StartExecute();

        }

       

        private void CacheAudioLoadFinish()
        {
           
            EventManager.GetInst().DispatchEvent(GameEventType.AudioLoadFinish, null);
        }

        public void PutAudioClipToCache(string assetPath, string prefabName, AudioClip clip)
        {
            string clipName = BuildClipName(assetPath, prefabName);
            audioClipCache[clipName] = clip;
        }

        private String BuildClipName(String path, String name)
        {
            return path + "/" + name;
        }

        /// <summary>
        /// A cache miss falls back to GameObjectManager.LoadAudioClip on every call. The loaded
        /// clip is not added to the cache.
        /// </summary>
        public AudioClip GetAudioClip(String path, String name)
        {
            if (audioClipCache.ContainsKey(BuildClipName(path, name)))
            {
                
                return audioClipCache[BuildClipName(path, name)];
            }
            return GameObjectManager.LoadAudioClip(path, name);
        }

        public void PlaySound(SoundType type)
        {
            if(type == SoundType.none)
            {
                return;
            }
            // The factory's object decides both the channel and the clip. Only ui and bgm map to a
            // channel in the switch below.
            GameAudio audio = GameAudioFactory.Create(type);
            SoundSource source = audio.SourceType();
            AudioSource audioSource = null;
            switch (source)
            {
                case SoundSource.ui: audioSource = ui; break;
                case SoundSource.bgm:  audioSource = bgm; break;

            }

            Tuple2<string, string> clipInfo = audio.Clip();
            AudioClip clip = GetAudioClip(clipInfo.a, clipInfo.b);
            // Assigning a new clip and calling Play on the shared source restarts it. A new ui
            // sound therefore cuts off one still playing, and a new bgm replaces the current
            // track.
            audioSource.clip = clip;
            audioSource.Play();


            LogUtil.Log($"source play {audioSource} : {audioSource.clip}","AudioManager");
        }

        /// <summary>
        /// Unlike PlaySound, this plays on a source taken from ObjectPoolManager under parent, not
        /// on one of the three channels. A null source plays nothing.
        /// </summary>
        public void PlaySoundByPath(string path, string name, GameObject parent)
        {
            AudioSource source = ObjectPoolManager.GetInst().GetAudio(path, name, parent);
            source?.Play();
        }
     

        public static AudioManager GetInst()
        {
            return GameManager.instance.GetManager<AudioManager>(typeof(AudioManager), false);
        }
    }

    /// <summary>
    /// One playable sound: SourceType picks the channel, and Clip returns (bundle, clip name),
    /// which PlaySound reads as a and b.
    /// </summary>
    public abstract class GameAudio
    {
        public abstract SoundSource SourceType();

        public abstract Tuple2<string, string> Clip();
    }

    public class GameAudioFactory
    {
        /// <summary>
        /// Any SoundType without a case here returns null.
        /// </summary>
        public static GameAudio Create(SoundType type)
        {
            switch (type)
            {
                case SoundType.click: return new ClickSound();
                case SoundType.settingChange: return new SettingChangeSound();
                case SoundType.openUI: return new OpenUISound();
                case SoundType.closeUI: return new CloseUISound();
                case SoundType.openPopup: return new OpenPopupSound();
                case SoundType.closePopup: return new ClosePopupSound();
                case SoundType.mainMenuBgm: return new MainMenuBgm();
                case SoundType.battleBgm: return new BattleBgm();
            }
            return null;
        }
    }

    public class ClickSound : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return null;
        }

        public override SoundSource SourceType()
        {
            return SoundSource.ui;
        }
    }

    public class SettingChangeSound : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Uiaudios.ab", "Setting");
        }

        public override SoundSource SourceType()
        {
            return SoundSource.ui;
        }
    }
    public class OpenUISound : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Uiaudios.ab", "OpenUI");
        }

        public override SoundSource SourceType()
        {
            return SoundSource.ui;
        }
    }

    public class CloseUISound : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Uiaudios.ab", "CloseUI");
        }

        public override SoundSource SourceType()
        {
            return SoundSource.ui;
        }
    }

    public class OpenPopupSound : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Uiaudios.ab", "OpenPopup");
        }

        public override SoundSource SourceType()
        {
            return SoundSource.ui;
        }
    }

    public class ClosePopupSound : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Uiaudios.ab", "ClosePopup");
        }

        public override SoundSource SourceType()
        {
            return SoundSource.ui;
        }
    }

    /// <summary>
    /// Background tracks use the bgm channel, which loops, and come from a different bundle than
    /// the UI sounds.
    /// </summary>
    public class MainMenuBgm : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Gameaudios.ab", "MainMenuBgm");
        }

       

        public override SoundSource SourceType()
        {
            return SoundSource.bgm;
        }
    }
    public class BattleBgm : GameAudio
    {
        public override Tuple2<string, string> Clip()
        {
            return new Tuple2<string, string>("Gameaudios.ab", "BattleBgm");
        }

        public override SoundSource SourceType()
        {
            return SoundSource.bgm;
        }
    }

}
