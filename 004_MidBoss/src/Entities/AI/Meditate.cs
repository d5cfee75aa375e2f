/*
 * Sets up a behaviour-tree node that pairs a line-of-sight condition with an action making the
 * owner pass its turn, failing when the owner isn't an IMobile.
 */
namespace MidBoss.Entities.AI
{
	using Galsavel.Framework.AI;
	
	public class Meditate : SelectorConcurrent
	{
		public Meditate()
		{
			Add(new ConditionLineOfSight(false, true));
			Add(new ActionSimple(PassTurn));
		}
		
		private NodeState PassTurn()
		{
			if (Mobile != null)
			{
				Mobile.Pass();
				return NodeState.Success;
			}
			return NodeState.Failure;
		}
		
		private IMobile Mobile
		{
			get
			{
				return Owner as IMobile;
			}
		}
	}
}
