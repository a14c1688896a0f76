/*
 * Holds reflected data for one JSON-mapped member: the member, a field flag, its type, ignore
 * rule, alias and inclusion flag.
 */
using System;
using System.Reflection;

namespace MIVEFEN.LitJson {
	internal struct PropertyMetadata
	{
		public MemberInfo Info { get; set; }
		public bool       IsField { get; set; }
		public Type       Type { get; set; }
    public JsonIgnoreWhen Ignore { get; set; }
    public String Alias { get; set; }
    public bool Include { get; set; }
	}
}
