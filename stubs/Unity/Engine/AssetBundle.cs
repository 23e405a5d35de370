// Stand-in for the Unity engine (UnityEngine): asset bundles, read from JSON text files (prefab name -> node; see Prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> Loaded = new List<AssetBundle>();
        private readonly JsonElement content;
        private readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        private AssetBundle(string path, JsonElement content)
        {
            name = Path.GetFileName(path);
            this.content = content;
        }

        /// <summary>Done on the next frame; assetBundle is null (with an error logged) when the file is missing or not valid JSON.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundle bundle = null;
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
            }
            else
            {
                try
                {
                    JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                    using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path), options);
                    bundle = new AssetBundle(path, document.RootElement.Clone());
                    Loaded.Add(bundle);
                }
                catch (JsonException e)
                {
                    Debug.LogError($"Unable to read asset bundle {path}: {e.Message}");
                }
            }
            return new AssetBundleCreateRequest(bundle, Time.frameCount + 1);
        }

        /// <summary>With true, the assets loaded from this bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in cache.Values)
                {
                    Prefabs.MarkDestroyed(asset);
                }
            }
            // Unlike Unity, where an unloaded bundle can no longer load assets, Load never checks
            // destroyed, so a later load here builds a fresh asset into the emptied cache.
            cache.Clear();
            Loaded.Remove(this);
            destroyed = true;
        }

        /// <summary>A GameObject (or component type) gives the prefab built from the bundle's node, once per bundle; other types a blank placeholder named name.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)Load(typeof(T), name);
        }

        /// <summary>Done at once.</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(Load(typeof(T), name));
        }

        private Object Load(Type type, string assetName)
        {
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string key = prefab ? "prefab:" + assetName : type.FullName + ":" + assetName;
            if (!cache.TryGetValue(key, out Object asset))
            {
                asset = prefab ? Prefabs.BuildPrefab(content, assetName) : Prefabs.Placeholder(type, assetName);
                cache[key] = asset;
            }
            if (prefab && type != typeof(GameObject))
            {
                return ((GameObject)asset).GetComponent(type);
            }
            return asset;
        }

        internal static void UnloadAll()
        {
            foreach (AssetBundle bundle in Loaded.ToArray())
            {
                bundle.Unload(false);
            }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly AssetBundle bundle;
        private readonly int readyFrame;

        internal AssetBundleCreateRequest(AssetBundle bundle, int readyFrame)
        {
            this.bundle = bundle;
            this.readyFrame = readyFrame;
        }

        public override bool isDone => Time.frameCount >= readyFrame;

        public AssetBundle assetBundle => bundle;
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
    }
}
