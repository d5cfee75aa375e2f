namespace Galsavel.Framework.Easing
{
    public enum EaseMode
    {
        Out, In, InOut,
        EaseOut = Out,
        // The formula's own curve, untouched by a mode
        None = In,
        FadeIn = In
    }
}
