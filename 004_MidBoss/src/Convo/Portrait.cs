/*
 * Holds one speaker's portrait textures, one per mood, and exposes the texture for the current
 * mood. Setting Mood picks the matching texture and falls back to Normal when that mood has none.
 */
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Convo
{
	public class Portrait
	{
		#region Properties

		public SourceTexture Normal;
		public SourceTexture Wicked;
		public SourceTexture Kiss;
		public SourceTexture Wink;
		public SourceTexture Oh;
		public int? Padding;

		private Mood mood;
		private SourceTexture texture;

		public SourceTexture Texture => texture;

		public Mood Mood
		{
			get => mood;
			set
			{
				mood = value;

				switch (mood)
				{
					case Mood.Normal:
						texture = Normal;
						break;
					case Mood.Wicked:
						// A portrait built with only a normal texture shows Normal for every mood.
						texture = Wicked ?? Normal;
						break;
					case Mood.Kiss:
						texture = Kiss ?? Normal;
						break;
					case Mood.Wink:
						texture = Wink ?? Normal;
						break;
					case Mood.Oh:
						texture = Oh ?? Normal;
						break;
				}

			}
		}

		#endregion Properties

		#region Constructors

		public Portrait(SourceTexture normal, SourceTexture wicked = null, SourceTexture kiss = null,
			SourceTexture wink = null, SourceTexture oh = null, int? padding = null) {
			this.Normal = normal;
			this.Wicked = wicked;
			this.Kiss = kiss;
			this.Wink = wink;
			this.Oh = oh;
			// Texture starts as Normal without going through the Mood setter, so the mood field
			// keeps its default value until it is assigned.
			this.texture = Normal;
			this.Padding = padding;
		}

		#endregion Constructors
	}
}
