/*
 * Cursor kinds: Any, plus default, target and conversation.
 */
namespace MidBoss.GameModes
{
	public enum Cursor
	{
		Any,
		Default,
		Target,
        Conversation,
	}
}
