/*
 * Callbacks that receive the Duration, one at its end and one for eased values.
 */
using Galsavel.Framework.Easing;
using Galsavel.Framework.Collections;

namespace Galsavel.Framework.Time
{
    public delegate void DurationEndHandler(Duration dur);
    public delegate void EaseValueDelegate(Duration dur);
}
