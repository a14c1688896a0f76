/*
 * Renames a field or property in JSON. JsonMapper reads and writes it under Alias, and on input it
 * also accepts the member's own name when AcceptOriginalName is set.
 */
using System;

namespace MIVEFEN.LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonAliasAttribute : Attribute
    {
        public string Alias { get; private set; }
        public bool AcceptOriginalName { get; private set; }

        public JsonAliasAttribute(string alias, bool acceptOriginalName = false)
        {
            Alias = alias;
            AcceptOriginalName = acceptOriginalName;
        }
    }
}
