using System;

// Marks a serialized field that the inspector shows without letting it be edited.
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : Attribute
{
}
