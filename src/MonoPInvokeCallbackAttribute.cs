/*
 * Attribute that takes a type argument but stores nothing; it only marks methods.
 */
using System;

namespace AOT;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
	public MonoPInvokeCallbackAttribute(Type type)
	{
	}
}
