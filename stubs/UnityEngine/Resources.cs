// Stand-in for Unity's Resources: every <folder>/Resources merged into the output's Resources
// folder. Load<T> gives the prefab's T component (or the GameObject) from "<path>.prefab" (JSON:
// name, components, children, active, tag, fields), a TextAsset from .txt/.json/.csv/.srt/.bytes,
// an AudioClip from .wav, a Sprite or Texture2D from .png/.jpg (size only), a VideoClip from an
// .mp4 header, an AudioMixer from a .mixer file (JSON: its groups); else null. Paths are
// matched without regard to case, as on Unity's own platforms. Part of the Unity stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".srt", ".bytes", ".xml", ".html", ".htm", ".yaml" };
        static Dictionary<string, List<string>> index;
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        /// <summary>Each loaded prefab and its Resources path, so the host can tell what was instantiated.</summary>
        internal static readonly Dictionary<GameObject, string> prefabPaths = new Dictionary<GameObject, string>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static Dictionary<string, List<string>> Index
        {
            get
            {
                if (index != null) return index;
                index = new Dictionary<string, List<string>>();
                if (Directory.Exists(Root))
                    foreach (var file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                        var key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
                        if (!index.TryGetValue(key, out var list)) index[key] = list = new List<string>();
                        list.Add(file);
                    }
                return index;
            }
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Index.TryGetValue(path.Trim('/').ToLowerInvariant(), out var files)) return null;
            foreach (var file in files)
            {
                var asset = LoadFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        /// <summary>Every asset of the type in the folder and its subfolders.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var prefix = path.Trim('/').ToLowerInvariant();
            // Because a slash is appended, a path that names one asset rather than a folder gives
            // an empty array here, unlike Unity, where LoadAll on a file's path returns that
            // asset.
            if (prefix.Length > 0) prefix += "/";
            var result = new List<Object>();
            foreach (var pair in Index.Where(p => p.Key.StartsWith(prefix)).OrderBy(p => p.Key, StringComparer.Ordinal))
                foreach (var file in pair.Value)
                {
                    var asset = LoadFile(file, systemTypeInstance);
                    if (asset != null) result.Add(asset);
                }
            return result.ToArray();
        }

        static Object LoadFile(string file, Type wanted)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type kind;
            // Only the extensions listed below load here, so any other file (such as .mp3 or .ogg
            // audio) gives null, while Unity imports mp3 and ogg files as AudioClips.
            if (ext == ".prefab") kind = typeof(GameObject);
            else if (textExtensions.Contains(ext)) kind = typeof(TextAsset);
            else if (ext == ".wav") kind = typeof(AudioClip);
            else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                kind = wanted == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
            else if (ext == ".mp4" || ext == ".mov" || ext == ".m4v") kind = typeof(Video.VideoClip);
            else if (ext == ".mixer") kind = typeof(Audio.AudioMixer);
            else return null;

            bool fits = wanted.IsAssignableFrom(kind) || (kind == typeof(GameObject) && typeof(Component).IsAssignableFrom(wanted));
            if (!fits) return null;
            if (!cache.TryGetValue((file, kind), out var asset))
            {
                asset = Read(file, kind);
                if (asset == null) return null;
                cache[(file, kind)] = asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(wanted))
                return go.GetComponent(wanted);
            return asset;
        }

        static Object Read(string file, Type kind)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            byte[] bytes = File.ReadAllBytes(file);
            if (kind == typeof(TextAsset)) return new TextAsset(bytes) { name = name };
            if (kind == typeof(AudioClip)) return AudioClip.FromWav(bytes, name);
            if (kind == typeof(Video.VideoClip)) return Video.VideoClip.FromBytes(bytes, name);
            if (kind == typeof(Audio.AudioMixer)) return Audio.AudioMixer.FromBytes(bytes, name);
            if (kind == typeof(GameObject))
            {
                var prefab = PrefabLoader.Build(JObject.Parse(File.ReadAllText(file)), name);
                var rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                prefabPaths[prefab] = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                return prefab;
            }
            Texture2D.ReadSize(bytes, out int w, out int h);
            var tex = new Texture2D(w, h) { name = name };
            return kind == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f)) : (Object)tex;
        }

        internal static void Reset()
        {
            index = null;
            cache.Clear();
            prefabPaths.Clear();
        }
    }

    /// <summary>
    /// Builds a prefab (a template that never wakes) from its JSON: {"name", "components":[type
    /// names], "children":[same shape], "active", "tag", "fields":{"Type.field": value}}. A field
    /// of an object type takes a path from the prefab's root ("" or "." for the root itself), or
    /// "@path" for a Resources asset; an event field (e.g. "Button.onClick") takes the calls the
    /// prefab wires: [{"target": path, "method": "Type.Method", "argument": optional, "@path" for
    /// an asset}]; an object of a plain class (e.g. an EventTrigger entry) takes its fields by name.
    /// </summary>
    internal static class PrefabLoader
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Build(JObject json, string name)
        {
            World.BuildingTemplates++;
            try
            {
                var root = Node(json, null);
                root.name = name;
                Fields(json, root, root);
                return root;
            }
            finally { World.BuildingTemplates--; }
        }

        static GameObject Node(JObject json, Transform parent)
        {
            var comps = (json["components"] as JArray)?.Select(t => FindType((string)t)).ToList() ?? new List<Type>();
            var go = new GameObject((string)json["name"] ?? "GameObject", comps.Contains(typeof(RectTransform)) || parent is RectTransform);
            if (parent != null) go.transform.SetParent(parent, false);
            go.m_activeSelf = (bool?)json["active"] ?? true;
            if (json["tag"] != null) go.tag = (string)json["tag"];
            foreach (var t in comps)
                if (t != typeof(Transform) && t != typeof(RectTransform) && go.GetComponent(t) == null)
                    go.AddComponent(t);
            if (json["children"] is JArray children)
                foreach (JObject child in children) Node(child, go.transform);
            return go;
        }

        static void Fields(JObject json, GameObject node, GameObject root)
        {
            if (json["fields"] is JObject fields)
                foreach (var pair in fields)
                {
                    int dot = pair.Key.LastIndexOf('.');
                    var comp = node.components.FirstOrDefault(c => c.GetType().Name == pair.Key.Substring(0, dot))
                        ?? throw new InvalidDataException($"Prefab {root.name}: no component for {pair.Key}");
                    SetMember(comp, pair.Key.Substring(dot + 1), pair.Value, root);
                }
            if (json["children"] is JArray children)
                for (int i = 0; i < children.Count; i++)
                    Fields((JObject)children[i], node.transform.GetChild(i).gameObject, root);
        }

        static void SetMember(object target, string member, JToken value, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, AnyInstance | BindingFlags.DeclaredOnly);
                if (f != null && value.Type == JTokenType.Null && target is Component c) (c.statedNull ??= new HashSet<string>()).Add(member); // Unity's null: no placeholder
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                var p = t.GetProperty(member, AnyInstance | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            }
            throw new InvalidDataException($"Prefab {root.name}: {target.GetType().Name} has no member {member}");
        }

        static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.Null) return null;
            if (type.IsArray && value is JArray arr)
            {
                var et = type.GetElementType();
                var a = Array.CreateInstance(et, arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], et, root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is JArray items)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(Convert(item, type.GetGenericArguments()[0], root));
                return list;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && value is JArray wired)
            {
                var ev = (Events.UnityEventBase)Activator.CreateInstance(type);
                foreach (JObject call in wired)
                {
                    string method = (string)call["method"];
                    int dot = method.LastIndexOf('.');
                    var target = ((Transform)Convert(call["target"] ?? "", typeof(Transform), root)).GetComponent(FindType(method.Substring(0, dot)));
                    string argument = (string)call["argument"];
                    bool asset = argument != null && argument.StartsWith("@");
                    ev.m_PersistentCalls.Add(new Events.PersistentCall { target = target, methodName = method.Substring(dot + 1),
                        argument = asset ? null : argument, objectArgument = asset ? Resources.Load(argument.Substring(1)) : null });
                }
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var path = (string)value;
                if (path.StartsWith("@")) return Resources.Load(path.Substring(1), type);
                var t = path == "" || path == "." ? root.transform : root.transform.Find(path)
                    ?? throw new InvalidDataException($"Prefab {root.name}: no child {path}");
                if (type == typeof(GameObject)) return t.gameObject;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return t;
                return t.GetComponent(type);
            }
            if (value is JObject members && !type.IsValueType)
            {
                var item = Activator.CreateInstance(type, true);
                foreach (var pair in members) SetMember(item, pair.Key, pair.Value, root);
                return item;
            }
            return value.ToObject(type);
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var found)) return found;
            var all = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .OrderBy(a => a == typeof(World).Assembly ? 1 : 0)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(t => typeof(Component).IsAssignableFrom(t));
            found = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name)
                ?? throw new InvalidDataException($"Prefab: unknown component type {name}");
            return typeCache[name] = found;
        }
    }
}
