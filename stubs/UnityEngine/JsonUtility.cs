// Stand-in for UnityEngine.JsonUtility with Unity's field rules: public or [SerializeField]
// fields of serializable types, no properties or dictionaries, enums as numbers; FromJson keeps
// the constructor's defaults for fields missing from the text. Part of the Unity stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                World.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Readable = p.Writable = true;
                p.Ignored = false;
                p.Converter = null;
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsEnum) return CreatePrimitiveContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            Converters = new List<JsonConverter>(),
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(json, obj, settings);
            return obj;
        }
    }
}
