/*
 * Represents a staircase tile entity that points either down or up, with a single bool driving
 * both its sprite and its saved state. The sprite is loaded lazily from the resource for that
 * direction and cleared whenever the direction changes, so the next read reloads the matching
 * image. ToAutoXml and FromAutoXml write and read the direction as a named element, then pass the
 * same element to TileEntity for the inherited fields.
 */
using System;
using System.Xml.Linq;
using MidBoss.Entities.StatusEffects;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using MidBoss.Combat;
using Galsavel.Framework.Xml;
using Galsavel.Framework;

namespace MidBoss.Entities
{
	[Saved]
	[Spawnable("Stairs")]
	public class Stairs : TileEntity
	{
		private bool down;
		
		/// <summary>
		/// The parameterless form defaults to a downward staircase.
		/// </summary>
		public Stairs(long? id = null) : this(true, id)
		{}
		
		public Stairs(bool down, long? id = null) : base(id)
		{
			this.down = down;
		}
		
		/// <summary>
		/// Marked Unsaved so the cached sprite is not stored; after loading it is rebuilt from the
		/// saved direction.
		/// </summary>
		[Unsaved]
		private ISprite _sprite;		

		public override string GraphicsResource {
			get { return null; }
		}
		
		public override ISprite Sprite {
			get {
				if(_sprite == null)
				{
					if(down)
					{
						_sprite = Resources.GetSprite("stairs_down");
					}
					else
					{
						_sprite = Resources.GetSprite("stairs_up");
					}
				}
				return _sprite;
			}
			// An assigned sprite is kept until Up or Down is set, which resets it to null.
			set {
				_sprite = value;
			}
		}

		public bool Up
		{
			get {return !down;}
			set {down = !value; _sprite = null;}
		}
		
		public bool Down
		{
			get {return down;}
			set {down = value; _sprite = null;}
		}

		
		public override System.Xml.Linq.XElement ToAutoXml (XElement xml = null)
		{
			if(xml == null)
			{
				xml = new XElement("Stairs");
			}
			
			if(down != null)
			{xml.Add(IntegralToXml.ToXml(down, "down"));}
			else
			{xml.Add(new XElement("Null", new XAttribute("name", "down")));}
			
			base.ToAutoXml(xml);
			return xml;
		}

		public override void FromAutoXml (XElement xml)
		{
			string name;
			foreach(var element in xml.Elements())
			{
				name = element.GetNameAttribute();
				if(Galsavel.Framework.StringExtensions.IsNullOrEmpty(name))
				{continue;}
				
				// Only elements that carry a name attribute are matched. A "down" element named
				// Null, in any letter case, sets the direction to false, meaning up.
				switch(name)
				{
					case "down":
						if(element.Name.ToString().ToLowerInvariant() != "null")
							down = XElementToIntegral.FromXml(false, element);
						else down = false; break;
				}
			}
			base.FromAutoXml(xml);
		}
	}
}
