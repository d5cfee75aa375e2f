/*
 * An abstract node with no members of its own; subclasses must supply Run.
 */
namespace Galsavel.Framework.AI
{
    public abstract class SelectorRandom: BaseNode
    {
    }
}
