namespace Galsavel.Framework.Easing
{
    public enum EaseMode
    {
        Out, In, InOut
    }
}
