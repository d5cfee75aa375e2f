/*
 * Prompt contract: accept, cancel, or hide with optional fade, returning bool.
 */
namespace MidBoss.GUI
{
    public interface IPrompt
    {
        void Accept();
        void Cancel();
        bool Hide(bool fade);
    }
}
