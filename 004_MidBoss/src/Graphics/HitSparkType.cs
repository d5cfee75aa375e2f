/*
 * Hit-spark styles, blunt or bladed, set through IWeaponEmitter.
 */
namespace MidBoss.Graphics {

	public enum HitSparkType {
		Blunt,
		Bladed,
	}

}
