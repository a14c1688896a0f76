/*
 * Opts a non-public field or property into JsonMapper's reading and writing.
 */
using System;

namespace MIVEFEN.LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIncludeAttribute : Attribute
    {
    }
}
