using System;

namespace MIVEFEN.LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
        public JsonIgnoreWhen Usage { get; private set; }

        public JsonIgnoreAttribute(JsonIgnoreWhen usage = JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)
        {
            Usage = usage;
        }
    }
}
