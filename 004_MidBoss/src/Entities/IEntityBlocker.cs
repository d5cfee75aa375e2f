/*
 * Contract for objects that decide, per entity, whether they block it.
 */
namespace MidBoss.Entities
{
	public interface IEntityBlocker
	{
		bool BlocksEntity(IEntity entity);
	}

}
