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
}
