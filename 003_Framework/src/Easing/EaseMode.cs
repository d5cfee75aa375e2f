namespace Galsavel.Framework.Easing
{
    public enum EaseMode
    {
        Out, In, InOut,
        // No easing: the progress itself
        None,
        EaseOut = Out,
        // Settles into the end value, as the aggro mark's rise and bouncing landing use it
        FadeIn = Out
    }
}
