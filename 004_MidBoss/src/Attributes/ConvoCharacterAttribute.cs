/*
 * Marker attribute with no members, usable once on a field or property.
 */
using System;

namespace MidBoss.Attributes
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class ConvoCharacterAttribute : Attribute
	{
	}
}
