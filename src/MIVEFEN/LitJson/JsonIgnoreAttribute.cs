/*
 * Marks a member that JsonMapper skips both when reading and when writing, because Usage always
 * returns both flags.
 */
using System;

namespace MIVEFEN.LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
        public JsonIgnoreWhen Usage { get { return JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing; } }
    }
}
