/*
 * A leaf node that runs a boolean delegate. True gives Success; false gives Failed, or Running
 * when runningOnFail is set. With that flag a parent sequence waits on this node until the test
 * passes.
 */
using Galsavel.Framework.IO;

namespace Galsavel.Framework.AI
{
    public class NodeCondition : BaseNode
    {
        public NodeConditionDelegate ConditionTest { get; protected set; }
        bool runningOnFail;

        public NodeCondition(NodeConditionDelegate conditionTest, bool runningOnFail)
        {
            ConditionTest = conditionTest;
            this.runningOnFail = runningOnFail;
        }
        public NodeCondition(NodeConditionDelegate conditionTest)
            : this(conditionTest, false)
        {
        }

        public override NodeState Run()
        {
            if (ConditionTest())
                return NodeState.Success;
            else
            {
                if (runningOnFail)
                    return NodeState.Running;
                else
                    return NodeState.Failed;
            }
        }
    }
}
