/*
 * Holds project parameters as string key-value pairs and converts them to and from JSON with the
 * bundled LitJson mapper. Lookups go straight to the dictionary, and GetAll copies the entries
 * whose keys pass a filter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MIVEFEN.LitJson;
using UnityEngine;

namespace MIVEFEN.ProjectPluginParameters {
    [Serializable]
    public class ParameterConfig
    {
        public Dictionary<string, string> parameters = new Dictionary<string, string>();

        public string Get(string key)
        {
            // Throws KeyNotFoundException for a missing key; use TryGet or Has when the key may be
            // absent.
            return parameters[key];
        }

        public bool Has(string key)
        {
            return parameters.ContainsKey(key);
        }

        public bool TryGet(string key, out string result)
        {
            return parameters.TryGetValue(key, out result);
        }

        public Dictionary<string, string> GetAll(Predicate<string> predicate)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // A null predicate gives an empty dictionary, not all entries.
            if (predicate != null)
            {
                foreach (var pair in parameters)
                {
                    if (predicate(pair.Key))
                    {
                        result[pair.Key] = pair.Value;
                    }
                }
            }

            return result;
        }

        public void SetParams(Dictionary<string, string> parameters)
        {
            // Stores the passed dictionary itself rather than a copy, so later changes to it show
            // up here.
            this.parameters = parameters;
        }

        public string GetDebugString()
        {
            StringBuilder builder = new StringBuilder();
            foreach(var entry in parameters)
            {
                // Each entry becomes one tab-indented line: a key "a" with value "b" gives a tab,
                // then "a: b", then a newline.
                builder
                    .Append("\t").Append(entry.Key).Append(": ").Append(entry.Value).AppendLine();
            }

            return builder.ToString();
        }


        public static ParameterConfig FromJson(string text)
        {
            return MIVEFEN.LitJson.JsonMapper.ToObject<ParameterConfig>(text);
        }

        public string ToJson()
        {
            StringBuilder builder = new StringBuilder();
            // Pretty printing spreads the JSON over indented lines.
            JsonMapper.ToJson(this, new JsonWriter(builder)
            {
                PrettyPrint = true
            });
            return builder.ToString();
        }
    }
}
