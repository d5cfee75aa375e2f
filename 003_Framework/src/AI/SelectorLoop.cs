/*
 * A sequence that starts again at its first child after the last one succeeds, so it keeps
 * returning Running.
 */
namespace Galsavel.Framework.AI
{
    public class SelectorLoop : SelectorSequence
    {
        public SelectorLoop()
        {
            looping = true;
        }
    }
}
