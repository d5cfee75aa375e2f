/*
 * Static object notified as entities move onto or off it, ticked with a current mobile, optionally
 * expiring after a settable duration.
 */
using System;

namespace MidBoss.Entities
{
	public interface ITileEntity : IStaticObject
	{
		void OnMoveOnto(IEntity entity);
		void OnMoveOff(IEntity entity);

		void Expired();

		void Tick(IMobile current);

		Boolean IsFloor { get; }

		Boolean Expires { get; }
		Single BaseDuration { get; }
		Single Duration { get; set; }

		IMobile Source { get; }
	}
}
