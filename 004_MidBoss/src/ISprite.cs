/*
 * Chooses whether a sprite is anchored and rotated about its feet or its centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Graphics;
using Utility = MidBoss.MiscUtils;

namespace MidBoss {
	public enum PivotPoint { Feet, Center }
}
