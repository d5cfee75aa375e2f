/*
 * Plain data for one floating damage number: the amount, its text, its color, its world position
 * and its height; the constructor leaves Time and Type at their defaults.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;

namespace MidBoss.Graphics
{
	public class DamageParticle
	{
		public string Text;
		public int Damage;
		public DamageColor Color;
		public Vector2 WorldPosition;
		public int Height;
		public TimeSpan Time;
		public DamageParticleType Type;

		public DamageParticle (int damage, string text, DamageColor color, Vector2 worldPos, int height)
		{
			Damage = damage;
			Text = text;
			Color = color;
			WorldPosition = worldPos;
			Height = height;
		}
	}
}
