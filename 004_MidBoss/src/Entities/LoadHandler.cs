/*
 * Callback signature that receives a single entity.
 */
namespace MidBoss.Entities
{
    public delegate void LoadHandler(IEntity entity);

}
