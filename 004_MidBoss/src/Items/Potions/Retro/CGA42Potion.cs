namespace MidBoss.Items.Potions.Retro
{
	/// <summary>
	/// Mock-CGA Mode 4 Palette 2
	/// </summary>
	[Spawnable("CGA 4-2 Potion")]
	public class CGA42Potion : CGAPotion
	{
		public override string InventoryGraphicsResource
		{
			get { return "item_inv_retro_cga42"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_cga42"; }
		}

		public override string RetroMode
		{
			// The label ends in "Hi" or "Lo" from the inherited highIntensity flag, so one class
			// yields two labels.
			get { return "CGA Mode 4-2 " + (highIntensity ? "Hi" : "Lo"); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CGA42Potion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public CGA42Potion(long? id = null)
			: base(id)
		{
		}
	}
}
