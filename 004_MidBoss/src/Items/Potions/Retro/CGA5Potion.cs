namespace MidBoss.Items.Potions.Retro
{
	/// <summary>
	/// Mock-CGA Mode 5
	/// </summary>
	[Spawnable("CGA 5 Potion")]
	public class CGA5Potion : CGAPotion
	{
		public override string InventoryGraphicsResource
		{
			get { return "item_inv_retro_cga5"; }
		}

		public override string GraphicsResource
		{
			get { return "item_map_retro_cga5"; }
		}

		public override string RetroMode
		{
			// The label ends in "Hi" or "Lo" from the inherited highIntensity flag; the graphics
			// keys are the same for both.
			get { return "CGA Mode 5 " + (highIntensity ? "Hi" : "Lo"); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CGA5Potion"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public CGA5Potion(long? id = null)
			: base(id)
		{
		}
	}
}
