/*
 * Attribute holding an RGBA colour for a class, whose byte properties read and write the channels
 * of the Value field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss
{
	[AttributeUsage (AttributeTargets.Class, Inherited = true)]
	public class FormColorAttribute : Attribute
	{
		public Color Value;
		public readonly bool ApplyToMobile;

		/// <summary>
		/// Chains to the full constructor, giving opaque black (alpha 255) with ApplyToMobile true.
		/// </summary>
		public FormColorAttribute () : this (0, 0, 0)
		{
		}

		public FormColorAttribute (byte r, byte g, byte b, byte a = 255, bool applyToMobile = true)
		{
			Value = new Color (r, g, b, a);
			ApplyToMobile = applyToMobile;
		}

		/// <summary>
		/// Setters change the stored Color in place because Value is a field, not a property
		/// returning a copy.
		/// </summary>
		public byte Red { get { return Value.R; } set { Value.R = value; } }
		public byte Green { get { return Value.G; } set { Value.G = value; } }
		public byte Blue { get { return Value.B; } set { Value.B = value; } }
		public byte Opacity { get { return Value.A; } set { Value.A = value; } }
	}
}
