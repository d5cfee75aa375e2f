using System.Drawing;
using SWF_Drawing = System.Drawing.Drawing2D;

namespace OpenTypeDotNet
{
    public enum FillType
    {
        None,
        Color,
        Gradient,
        Pattern,
        Custom
    }

    public enum StrokeType
    {
        None,
        Color,
        Gradient,
        Pattern,
        Custom
    }

    public enum PathCommandType
    {
        MoveTo,
        LineTo,
        BezierCurve,
        QuadraticCurve,
        Close
    }

    /// <summary>
    /// One command of a path: the end point (X, Y) and, for a quadratic curve, the control point (X1, Y1).
    /// </summary>
    public class PathCommand
    {
        public PathCommandType Type { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double X1 { get; set; }

        public double Y1 { get; set; }
    }
}
