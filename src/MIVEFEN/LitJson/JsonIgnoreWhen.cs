/*
 * Bit flags that tell JsonMapper in which directions to skip a member.
 */
using System;

namespace MIVEFEN.LitJson
{
    [Flags]
    public enum JsonIgnoreWhen
    {
        Serializing = 1,
        Deserializing = 2
    }
}
