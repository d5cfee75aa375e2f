/*
 * Callback for ended movement, giving the last direction and whether it was blocked.
 */
using System;

namespace MidBoss.Input
{
	public delegate void PlayerEndMovementDelegate(Direction lastDirection, Boolean wasBlocked);
}
