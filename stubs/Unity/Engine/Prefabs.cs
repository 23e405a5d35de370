// Stand-in for the Unity engine (UnityEngine): prefabs built from asset-bundle JSON, serialized-field binding, and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Bundle node: { "components": [type names], "active": false, "fields": { name: value }, "children": { name: node } }.
    /// A field value is a number/bool/string, an enum name or number, a path relative to the node ("" = itself) for
    /// GameObject/Component fields, a name for other asset fields (blank placeholder), an array for List/array fields,
    /// or "path:Method" (or an array of them) for UnityEvent fields.
    /// </summary>
    internal static class Prefabs
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly Own = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> SerializedCache = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<Type, List<FieldInfo>> CopiedCache = new Dictionary<Type, List<FieldInfo>>();
        private static List<Type> componentTypes = new List<Type>();
        private static int assemblyCount = -1;

        internal static void ClearCaches()
        {
            componentTypes = new List<Type>();
            assemblyCount = -1;
        }

        /// <summary>Component types of every loaded assembly that can hold them, rescanned when assemblies are added.</summary>
        private static List<Type> ComponentTypes()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != assemblyCount)
            {
                string ownName = Own.GetName().Name;
                List<Type> types = new List<Type>();
                foreach (Assembly assembly in assemblies)
                {
                    if (assembly != Own && !Array.Exists(assembly.GetReferencedAssemblies(), n => n.Name == ownName))
                    {
                        continue;
                    }
                    Type[] all;
                    try
                    {
                        all = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        all = e.Types;
                    }
                    foreach (Type t in all)
                    {
                        if (t != null && typeof(Component).IsAssignableFrom(t))
                        {
                            types.Add(t);
                        }
                    }
                }
                componentTypes = types;
                assemblyCount = assemblies.Length;
            }
            return componentTypes;
        }

        internal static Type FindComponentType(string typeName)
        {
            List<Type> types = ComponentTypes();
            return types.Find(t => t.FullName == typeName) ?? types.Find(t => t.Name == typeName);
        }

        private static Type FindConcrete(Type baseType)
        {
            return ComponentTypes().Find(t => !t.IsAbstract && !t.ContainsGenericParameters && baseType.IsAssignableFrom(t));
        }

        internal static Object Placeholder(Type type, string assetName)
        {
            if (type.IsAbstract)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = assetName;
            return asset;
        }

        internal static void MarkDestroyed(Object asset)
        {
            asset.destroyed = true;
            if (asset is GameObject go)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                foreach (Transform child in go.transform.children)
                {
                    MarkDestroyed(child.gameObject);
                }
            }
        }

        internal static void AttachChild(GameObject parent, GameObject child)
        {
            child.transform.parentT = parent.transform;
            parent.transform.children.Add(child.transform);
        }

        /// <summary>The prefab asset (never awoken, not in the scene) for a node of the bundle, or a blank object carrying the component named assetName.</summary>
        internal static GameObject BuildPrefab(JsonElement content, string assetName)
        {
            if (content.ValueKind == JsonValueKind.Object && content.TryGetProperty(assetName, out JsonElement node))
            {
                List<(GameObject go, JsonElement node)> nodes = new List<(GameObject, JsonElement)>();
                GameObject root = BuildNode(assetName, node, null, nodes);
                Dictionary<Component, HashSet<string>> bound = new Dictionary<Component, HashSet<string>>();
                foreach ((GameObject go, JsonElement n) in nodes)
                {
                    Bind(go, n, bound);
                }
                foreach ((GameObject go, JsonElement _) in nodes)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!(c is Transform))
                        {
                            FillUnbound(c, bound.GetValueOrDefault(c), new List<Type> { c.GetType() });
                        }
                    }
                }
                return root;
            }
            // Unity's bundle gives null for an asset it lacks; this builds a blank prefab named
            // assetName instead, with the component of that name when such a type exists.
            GameObject blank = new GameObject(assetName, false);
            Type type = FindComponentType(assetName);
            if (type != null)
            {
                FillUnbound(blank.AddComponent(type), null, new List<Type> { type });
            }
            else
            {
                Debug.LogWarning($"Bundle: no prefab and no component type named '{assetName}'");
            }
            return blank;
        }

        private static GameObject BuildNode(string nodeName, JsonElement node, GameObject parent, List<(GameObject, JsonElement)> nodes)
        {
            GameObject go = new GameObject(nodeName, false);
            if (parent != null)
            {
                AttachChild(parent, go);
            }
            if (node.ValueKind == JsonValueKind.Object)
            {
                if (node.TryGetProperty("active", out JsonElement active) && active.ValueKind == JsonValueKind.False)
                {
                    go.active = false;
                }
                if (node.TryGetProperty("components", out JsonElement components))
                {
                    foreach (JsonElement c in components.EnumerateArray())
                    {
                        Type type = FindComponentType(c.GetString());
                        if (type == null)
                        {
                            Debug.LogWarning($"Bundle: unknown component type '{c.GetString()}' on '{nodeName}'");
                        }
                        else
                        {
                            go.AddComponent(type);
                        }
                    }
                }
                if (node.TryGetProperty("children", out JsonElement children))
                {
                    foreach (JsonProperty child in children.EnumerateObject())
                    {
                        BuildNode(child.Name, child.Value, go, nodes);
                    }
                }
            }
            nodes.Add((go, node));
            return go;
        }

        private static void Bind(GameObject go, JsonElement node, Dictionary<Component, HashSet<string>> bound)
        {
            if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty("fields", out JsonElement fields))
            {
                return;
            }
            foreach (JsonProperty field in fields.EnumerateObject())
            {
                Component target = null;
                MemberInfo member = null;
                foreach (Component c in go.components)
                {
                    if (!(c is Transform) && (member = Member(c.GetType(), field.Name)) != null)
                    {
                        target = c;
                        break;
                    }
                }
                if (member == null && (member = Member(go.transform.GetType(), field.Name)) != null)
                {
                    target = go.transform;
                }
                if (member == null)
                {
                    Debug.LogWarning($"Bundle: no component of '{go.name}' has a field '{field.Name}'");
                    continue;
                }
                try
                {
                    if (member is FieldInfo f)
                    {
                        f.SetValue(target, Convert(field.Value, f.FieldType, go, f.GetValue(target)));
                    }
                    else
                    {
                        PropertyInfo p = (PropertyInfo)member;
                        p.SetValue(target, Convert(field.Value, p.PropertyType, go, p.CanRead ? p.GetValue(target) : null));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"Bundle: cannot set '{field.Name}' on '{go.name}': {e.Message}");
                }
                if (!bound.TryGetValue(target, out HashSet<string> names))
                {
                    bound[target] = names = new HashSet<string>();
                }
                names.Add(field.Name);
            }
        }

        private static MemberInfo Member(Type type, string memberName)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                // Unity's deserializer sets only serialized fields, but here a bundle entry may
                // set any instance field, public or private and serialized or not, or any writable
                // property, whose setter then runs. A field wins over a property of the same name
                // on the same class, and a derived class's member wins over a base class's.
                FieldInfo f = t.GetField(memberName, Declared);
                if (f != null)
                {
                    return f;
                }
                PropertyInfo p = t.GetProperty(memberName, Declared);
                if (p != null && p.CanWrite)
                {
                    return p;
                }
            }
            return null;
        }

        private static GameObject Resolve(GameObject node, string path)
        {
            return path.Length == 0 ? node : node.transform.Find(path)?.gameObject;
        }

        private static object Convert(JsonElement v, Type type, GameObject node, object current)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase unityEvent = current as UnityEventBase ?? (UnityEventBase)Activator.CreateInstance(type, true);
                List<JsonElement> calls = v.ValueKind == JsonValueKind.Array ? new List<JsonElement>(v.EnumerateArray()) : new List<JsonElement> { v };
                foreach (JsonElement call in calls)
                {
                    string text = call.GetString();
                    int colon = text.LastIndexOf(':');
                    GameObject target = Resolve(node, colon < 0 ? "" : text.Substring(0, colon));
                    if (target == null)
                    {
                        Debug.LogWarning($"Bundle: no object for the call '{text}' under '{node.name}'");
                        continue;
                    }
                    unityEvent.persistentCalls.Add((target, text.Substring(colon + 1)));
                }
                return unityEvent;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject found = Resolve(node, v.GetString());
                if (found == null)
                {
                    Debug.LogWarning($"Bundle: no object at '{v.GetString()}' under '{node.name}'");
                    return null;
                }
                if (type == typeof(GameObject))
                {
                    return found;
                }
                Component component = found.GetComponent(type);
                if (component == null)
                {
                    Debug.LogWarning($"Bundle: '{found.name}' has no {type.Name}");
                }
                return component;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Unity would load the named asset with its data; here the field gets a new object
                // of that type that carries only the name, or null when the type is abstract.
                return Placeholder(type, v.GetString());
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    array.SetValue(Convert(item, element, node, null), i++);
                }
                return array;
            }
            if (IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Convert(item, element, node, null));
                }
                return list;
            }
            if (type.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            }
            if (type == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (type == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                object raw = v.ValueKind == JsonValueKind.String ? v.GetString() : v.TryGetInt64(out long whole) ? whole : v.GetDouble();
                return System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
            Debug.LogWarning($"Bundle: cannot set a {type.Name} from JSON");
            return current;
        }

        /// <summary>Unbound serialized fields of the game's own classes: references get a blank child named after the field, lists and arrays an empty one.</summary>
        private static void FillUnbound(Component component, HashSet<string> bound, List<Type> path)
        {
            foreach (FieldInfo f in SerializedFields(component.GetType()))
            {
                if (f.DeclaringType.Assembly == Own || (bound != null && bound.Contains(f.Name)) || f.GetValue(component) != null)
                {
                    continue;
                }
                Type type = f.FieldType;
                // Unity leaves an unassigned reference field null. Here it gets a blank child
                // object named after the field: a GameObject field gets the child, a Transform
                // field gets its transform, and any other field gets a component of its type (or
                // of the first concrete subtype found) whose own unbound fields are filled the
                // same way. A type already on path is skipped, so a class that refers to itself
                // ends the chain with a null field instead of recursing.
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    bool isTransform = typeof(Transform).IsAssignableFrom(type);
                    Type make = type == typeof(GameObject) || isTransform ? null : type.IsAbstract ? FindConcrete(type) : type;
                    if ((make == null && !isTransform && type != typeof(GameObject)) || (make != null && path.Contains(make)))
                    {
                        continue;
                    }
                    GameObject child = new GameObject(f.Name, false);
                    AttachChild(component.gameObject, child);
                    object value = isTransform ? child.transform : child;
                    if (make != null)
                    {
                        Component added = child.AddComponent(make);
                        path.Add(make);
                        FillUnbound(added, null, path);
                        path.RemoveAt(path.Count - 1);
                        value = added;
                    }
                    f.SetValue(component, value);
                }
                else if (type.IsArray)
                {
                    f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type))
                {
                    f.SetValue(component, Activator.CreateInstance(type));
                }
                else if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    f.SetValue(component, Activator.CreateInstance(type, true));
                }
            }
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        /// <summary>Public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            if (!SerializedCache.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            fields.Add(f);
                        }
                    }
                }
                SerializedCache[type] = fields;
            }
            return fields;
        }

        /// <summary>Fields Instantiate copies: serialized fields of a copyable type; for the stand-in's own classes, every such field whatever its access.</summary>
        private static List<FieldInfo> CopiedFields(Type type)
        {
            if (!CopiedCache.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && Copyable(f.FieldType)
                            && (t.Assembly == Own || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))))
                        {
                            fields.Add(f);
                        }
                    }
                }
                CopiedCache[type] = fields;
            }
            return fields;
        }

        private static bool Copyable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            // Arrays of arrays and lists of lists pass here, though Unity's serializer skips such
            // nested collections.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            }
            if (IsList(t))
            {
                return Copyable(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal))
            {
                return false;
            }
            // Unity serializes a custom struct only when it is marked [Serializable], but here any
            // value type outside System counts as copyable.
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Deep clone of a GameObject hierarchy (or the hierarchy of a component), placed in the scene, then awoken.</summary>
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Unity copies only the serialized fields of such an object, and the copy gets its
                // own lists and arrays. MemberwiseClone here copies every field, private and
                // non-serialized ones too, and the copy shares every list, array and class
                // instance with the original.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    foreach (FieldInfo f in CopiedFields(c.GetType()))
                    {
                        f.SetValue(pair.Value, CopyValue(f.GetValue(c), map, 0));
                    }
                }
            }
            Engine.Place(clone, parent);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name, false) { active = source.active };
            map[source] = clone;
            RectTransform from = (RectTransform)source.transform;
            RectTransform to = (RectTransform)clone.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            to.sizeDelta = from.sizeDelta;
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = copy;
            }
            foreach (Transform child in from.children)
            {
                if (!child.gameObject.destroyed)
                {
                    AttachChild(clone, CloneTree(child.gameObject, map));
                }
            }
            return clone;
        }

        /// <summary>References into the cloned hierarchy point to the clone; lists, arrays and serializable classes are copied; events keep only their persistent calls.</summary>
        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                // A null value stays null, whereas Unity's serializer would give a null list,
                // array or [Serializable] class field an empty list, an empty array or a new
                // instance in the clone.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case UnityEventBase e:
                    UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(e.GetType(), true);
                    foreach ((GameObject target, string method) in e.persistentCalls)
                    {
                        copy.persistentCalls.Add(((GameObject)CopyValue(target, map, depth), method));
                    }
                    return copy;
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    }
                    return arrayCopy;
            }
            Type type = value.GetType();
            if (IsList(type))
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CopyValue(item, map, depth + 1));
                }
                return listCopy;
            }
            if (type.IsValueType || depth > 10)
            {
                return type.IsValueType ? value : null;
            }
            object instance = type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in CopiedFields(type))
            {
                f.SetValue(instance, CopyValue(f.GetValue(value), map, depth + 1));
            }
            return instance;
        }
    }
}
