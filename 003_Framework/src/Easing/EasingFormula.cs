namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Base of the easing functions: a subclass gives the ease-in curve on 0..1, and the mode turns it into
    /// an ease-in, an ease-out (the curve mirrored), an ease-in-out (both halves joined) or no easing.
    /// </summary>
    public abstract class EasingFormula : IEasing
    {
        private EaseMode mode;

        protected EasingFormula(EaseMode mode)
        {
            this.mode = mode;
        }

        protected abstract double EaseIn(double progress);

        public double Ease(double progress)
        {
            switch (mode)
            {
                case EaseMode.In:
                    return EaseIn(progress);
                case EaseMode.Out:
                    return 1.0 - EaseIn(1.0 - progress);
                case EaseMode.None:
                    return progress;
                default:
                    return progress < 0.5 ? EaseIn(progress * 2.0) * 0.5 : 1.0 - EaseIn((1.0 - progress) * 2.0) * 0.5;
            }
        }

        public float EaseF(double progress)
        {
            return (float)Ease(progress);
        }

        public EaseMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }
    }
}
