/*
 * An exception naming the two entities whose identifiers collided, built from their ToString text.
 */
using Galsavel.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
	public class EntityIDCollision : CustomException
	{
		public EntityIDCollision(IEntity a, IEntity b) : base(string.Format("An identifier collision has occurred between entity '{0}' and entity '{1}'.", a.ToString(), b.ToString()))
		{
		}
	}
}
