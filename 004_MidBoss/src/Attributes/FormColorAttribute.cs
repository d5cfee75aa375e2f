using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss
{
	[AttributeUsage (AttributeTargets.Class, Inherited = true)]
	public class FormColorAttribute : Attribute
	{
		public readonly Color Value;
		public readonly bool ApplyToMobile;

		public FormColorAttribute (byte r, byte g, byte b, byte a, bool applyToMobile = true)
		{
			Value = new Color (r, g, b, a);
			ApplyToMobile = applyToMobile;
		}
	}
}
