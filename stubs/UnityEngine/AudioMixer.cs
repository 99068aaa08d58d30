// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup: a mixer asset with its groups
// (a "Master" group and paths under it), FindMatchingGroups, and exposed parameters by name
// (SetFloat/GetFloat/ClearFloat). Routing a source to a group changes nothing here (no sound is
// output). Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>A blank mixer (as a placeholder): its Master group only.</summary>
        internal AudioMixer()
        {
            AddGroup("Master");
        }

        /// <summary>A mixer with a Master group and the given paths ("Music" or "Master/Music" both go under Master).</summary>
        internal static AudioMixer Create(string name, IEnumerable<string> groupPaths)
        {
            var mixer = new AudioMixer { name = name };
            foreach (var path in groupPaths ?? Enumerable.Empty<string>())
            {
                var p = path.Trim('/');
                if (p.Length == 0 || p == "Master") continue;
                if (!p.StartsWith("Master/")) p = "Master/" + p;
                var parts = p.Split('/');
                for (int i = 2; i <= parts.Length; i++) mixer.AddGroup(string.Join("/", parts.Take(i)));
            }
            return mixer;
        }

        /// <summary>
        /// A mixer from a file's bytes: a JSON object {"groups": ["Music", "Master/Effects"]} gives
        /// those groups; any other content gives the Master group only.
        /// </summary>
        internal static AudioMixer FromBytes(byte[] bytes, string name)
        {
            IEnumerable<string> paths = null;
            try
            {
                var json = JObject.Parse(Encoding.UTF8.GetString(bytes));
                paths = (json["groups"] as JArray)?.Select(t => (string)t).ToList();
            }
            catch (Exception) { }
            return Create(name, paths);
        }

        void AddGroup(string path)
        {
            if (groups.Any(g => g.path == path)) return;
            groups.Add(new AudioMixerGroup(this, path));
        }

        /// <summary>The groups whose path contains subPath (case-insensitive), in the mixer's order; Master first.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (string.IsNullOrEmpty(subPath)) return groups.ToArray();
            return groups.Where(g => g.path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        /// <summary>Sets an exposed parameter (any name is taken as exposed here).</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>An exposed parameter's value; false when it was never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

        public bool ClearFloat(string name) => parameters.Remove(name);

        internal override Object CloneAsset()
        {
            var copy = new AudioMixer { name = name };
            copy.groups.Clear();
            foreach (var g in groups) copy.groups.Add(new AudioMixerGroup(copy, g.path));
            foreach (var p in parameters) copy.parameters[p.Key] = p.Value;
            return copy;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string path;

        public AudioMixer audioMixer { get; }

        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>A blank group (as a placeholder): no mixer.</summary>
        internal AudioMixerGroup() : this(null, "Master") { }
    }
}
