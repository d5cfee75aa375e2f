/*
 * Declares a start method that yields ints and a tick callback that takes a Resumable.
 */
using System.Collections.Generic;

namespace Galsavel.Framework
{
    public interface IResumable
    {
        IEnumerable<int> Start();
    }

    public delegate void TickDelegate(Resumable resumable);
}
