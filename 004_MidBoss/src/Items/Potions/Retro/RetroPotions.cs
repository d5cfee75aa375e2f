namespace MidBoss.Items.Potions.Retro
{
	/// <summary>
	/// Mock-Apple II
	/// </summary>
	[Spawnable("Apple II Potion")]
	public class Apple2Potion : RetroPotion
	{
		public override string PotionDesc
		{
			get { return "Says 'Apple II' on the bottom."; }
		}

		public override string InventoryGraphicsResource
		{
			// Each potion pairs an "item_inv_" inventory key with an "item_map_" map key that
			// share one suffix, so rename both together.
			get { return "item_inv_retro_apple2"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_apple2"; }
		}

		public override string RetroMode
		{
			// This is a single fixed label with no Hi or Lo variant, unlike the CGA potions.
			get { return "Apple II"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Apple2Potion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public Apple2Potion(long? id = null)
			: base(id)
		{
		}
	}


	/// <summary>
	/// Tries to emulate the feel of pen & paper
	/// </summary>
	[Spawnable("Sketch Potion")]
	public class SketchPotion : RetroPotion
	{
		public override string PotionDesc
		{
			get { return "Says 'P&P' on the bottom."; }
		}

		public override string InventoryGraphicsResource
		{
			get { return "item_inv_retro_sketch"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_sketch"; }
		}

		public override string RetroMode
		{
			// The mode label spells out "Pen & Paper" while the description says "P&P".
			get { return "Pen & Paper"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SketchPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public SketchPotion(long? id = null)
			: base(id)
		{
		}
	}


	/// <summary>
	/// Mock-VIC 20
	/// </summary>
	[Spawnable("VIC-20 Potion")]
	public class Vic20Potion : RetroPotion
	{
		public override string PotionDesc
		{
			get { return "Says 'VIC-20' on the bottom."; }
		}

		public override string InventoryGraphicsResource
		{
			get { return "item_inv_retro_vic20"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_vic20"; }
		}

		public override string RetroMode
		{
			// The mode label reads "Commodore VIC-20" while the description only says "VIC-20".
			get { return "Commodore VIC-20"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Vic20Potion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public Vic20Potion(long? id = null)
			: base(id)
		{
		}
	}


	/// <summary>
	/// Mock-EGA
	/// </summary>
	[Spawnable("EGA Potion")]
	public class EGAPotion : RetroPotion
	{
		public override string PotionDesc
		{
			get { return "Says 'EGA' on the bottom."; }
		}

		public override string InventoryGraphicsResource
		{
			get { return "item_inv_retro_ega"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_ega"; }
		}

		public override string RetroMode
		{
			get { return "EGA"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EGAPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public EGAPotion(long? id = null)
			: base(id)
		{
		}
	}


	/// <summary>
	/// Mock-Game Boy
	/// </summary>
	[Spawnable("GB Potion")]
	public class GBPotion : RetroPotion
	{
		public override string PotionDesc
		{
			get { return "Says 'GB' on the bottom."; }
		}

		public override string InventoryGraphicsResource
		{
			// The resource suffix is "gameboy" while the mode label and description say "GB", so a
			// search for one name misses the other.
			get { return "item_inv_retro_gameboy"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_gameboy"; }
		}

		public override string RetroMode
		{
			get { return "GB"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GBPotion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public GBPotion(long? id = null)
			: base(id)
		{
		}
	}
}
