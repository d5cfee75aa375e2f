/*
 * A callback given the elapsed time span and the current time.
 */
using System;

namespace Galsavel.Framework.Time
{
    public delegate void HeartbeatDelegate(TimeSpan elapsed, TimeSpan currentTime);
}
