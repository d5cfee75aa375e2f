/*
 * Maps a progress value to an eased value, as a double or a float.
 */
namespace Galsavel.Framework.Easing
{
    public interface IEasing 
    {       
        double Ease(double progress);
        float EaseF(double progress);
    }
}
