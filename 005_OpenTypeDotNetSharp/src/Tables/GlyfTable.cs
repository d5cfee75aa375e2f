using System;
using System.Collections.Generic;
using System.Linq;
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    /// <summary>
    /// Represents the glyf font table (glyph data).
    /// </summary>
    public class GlyfTable : FontTable
    {
        /// <summary>
        /// Holds one entry per loca slot, index equal to glyph id. It stays null until Parse
        /// assigns it, which is why Count checks for null.
        /// </summary>
        private List<Glyph> glyphs;

        /// <summary>
        /// List of all the glyphs in the table.
        /// </summary>
        public List<Glyph> Glyphs { get { return glyphs; } }

        /// <summary>
        /// Get a glyph by its index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Glyph this[int index]
        {
            get { return glyphs[index]; }
        }

        /// <summary>
        /// Number of glyphs in the glyf table.
        /// </summary>
        public int Count
        {
            get
            {
                if (glyphs == null)
                {
                    return 0;
                }
                else
                {
                    return glyphs.Count;
                }
            }
        }

        /// <summary>
        /// Parses one glyph coordinate, based on the flag variables.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="flag"></param>
        /// <param name="previousValue"></param>
        /// <param name="shortVectorBitMask"></param>
        /// <param name="sameBitMask"></param>
        /// <returns></returns>
        public static double ParseGlyphCoordinate(Parser p, byte flag, double previousValue, byte shortVectorBitMask, byte sameBitMask)
        {
            double value;

            // Short form: one unsigned byte, and the same bit gives its sign (set is positive).
            // Example: previous 100, byte 5, same bit clear gives 95.
            if ((flag & shortVectorBitMask) != 0)
            {
                // x-Short Vector is set.
                value = p.ParseByte();
                if ((flag & sameBitMask) == 0)
                {
                    value = -value;
                }
                value = previousValue + value;
            }
            else
            {
                // Without the short bit, a set same bit means a delta of zero and no bytes are
                // read; otherwise a signed 16-bit delta follows.
                if ((flag & sameBitMask) != 0)
                {
                    // x-Short Vector is NOT set, and Same is SET.
                    value = previousValue;
                }
                else
                {
                    // x-Short Vector is not set, and Same is NOT set.
                    value = previousValue + p.ParseShort();
                }
            }

            return value;
        }

        /// <summary>
        /// Split point list into contours by looking for points with LastPointOfContour set
        /// and constructing new lists of points from them.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static List<List<ContourPoint>> GetContours(List<ContourPoint> points)
        {
            // A null point list yields no contours rather than throwing, so empty and composite
            // glyphs pass through.
            if (points == null)
            {
                return new List<List<ContourPoint>>();
            }

            List<List<ContourPoint>> contours = new List<List<ContourPoint>>();

            List<ContourPoint> currentContour = new List<ContourPoint>();

            int pointCount = points.Count;
            for (int i = 0; i < pointCount; i++)
            {
                ContourPoint p = points[i];
                currentContour.Add(p);
                // A contour ends only at a point flagged LastPointOfContour, so points must be in
                // contour order.
                if (p.LastPointOfContour)
                {
                    contours.Add(currentContour);
                    currentContour = new List<ContourPoint>();
                }
            }

            // Throws when trailing points never reached an end marker. An empty list passes and
            // returns no contours.
            Check.Argument(currentContour.Count == 0, "There are still points left in the current contour.");

            return contours;
        }

        /// <summary>
        /// Parse a components of a glyph into a global path.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static Path GetPath(List<ContourPoint> points)
        {
            // A null point list gives an empty path.
            Path path = new Path();

            if (points == null)
            {
                return path;
            }

            bool startedOnCurve = false;
            ContourPoint? virtualStart = null;

            List<List<ContourPoint>> contours = GetContours(points);
            for (int j = 0; j < contours.Count; j++)
            {
                List<ContourPoint> segment = contours[j];

                // According to the specification, "[...] if two off-curve points are adjacent,
                // the rasterizer should insert a virtual on-curve point at the average of the
                // values of the off-curve points. [...] Suppose that the first point is an
                // off-curve point. If the last point of the glyph is on-curve, this last point
                // is used as the first point; if not, a virtual first point is constructed at
                // the average of the last point and the first one.
                // Basically, TrueType's conics have only three control points: the first on-curve
                // geometric point of the conic, the first potential off-curve point (or an
                // implied on-curve point in the middle), and the on-curve point at the end of the
                // conic. In other words, a conic can be broken down into a set of individual
                // conics starting and ending on the Bezier curve — the median points — while
                // conic control points are all off-curve.". (http://developer.apple.com/fonts/TTRefMan/RM01/Chap1.html)

                ContourPoint start;
                ContourPoint last;

                start = segment[0];
                last = segment[segment.Count - 1];

                // An on-curve first point is the pen start and has no pending control point.
                if (start.OnCurve)
                {
                    // First position is on-curve.
                    virtualStart = null;
                    startedOnCurve = true;
                }
                else
                {
                    // An off-curve first point cannot start a path: use the on-curve last point,
                    // or else the midpoint of first and last.
                    if (last.OnCurve)
                    {
                        start = last;
                    }
                    else
                    {
                        // Example: first (10,0) and last (20,40), both off-curve, give a start of
                        // (15,20).
                        start = new ContourPoint((start.X + last.X) / 2, (start.Y + last.Y) / 2, false, false);
                    }
                    virtualStart = start;
                    startedOnCurve = false;
                }

                // Y is negated on every path call, so font y-up becomes path y-down.
                path.MoveTo(start.X, -start.Y);

                // An on-curve first point was consumed by MoveTo; otherwise point 0 is still a
                // control point and is processed against the substituted start.
                int startPoint = startedOnCurve ? 1 : 0;
                int count = segment.Count;
                for (int i = startPoint; i < count; i++)
                {
                    ContourPoint p = segment[i];
                    // At index 0 the predecessor is the substituted start, not a point from the
                    // list.
                    ContourPoint prev = i == 0 ? start : segment[i - 1];

                    if (prev.OnCurve && p.OnCurve)
                    {
                        // line
                        path.LineTo(p.X, -p.Y);
                    }
                    else if (prev.OnCurve && !p.OnCurve)
                    {
                        // quadratic bezier with end point yet to come
                        virtualStart = p;
                    }
                    else if (!prev.OnCurve && !p.OnCurve)
                    {
                        // quadratic bezier with middle virtual end point
                        ContourPoint middle = new ContourPoint((prev.X + p.X) / 2, (prev.Y + p.Y) / 2, false, false);
                        // Two adjacent off-curve points imply an on-curve point at their midpoint;
                        // the curve ends there and p becomes the next control point.
                        path.QuadraticCurveTo(prev.X, -prev.Y, middle.X, -middle.Y);
                        virtualStart = p;
                    }
                    else if (!prev.OnCurve && p.OnCurve)
                    {
                        // quadratic closing bezier
                        path.QuadraticCurveTo(virtualStart.Value.X, -virtualStart.Value.Y, p.X, -p.Y);
                        virtualStart = null;
                    }
                }

                // Close only when last point is not the same as the first point.
                if (start != last)
                {
                    // A control point still pending from the end of the contour closes with a
                    // curve back to start; otherwise a straight line.
                    if (virtualStart.HasValue)
                    {
                        path.QuadraticCurveTo(virtualStart.Value.X, -virtualStart.Value.Y, start.X, -start.Y);
                    }
                    else
                    {
                        path.LineTo(start.X, -start.Y);
                    }
                }

                // Each contour gets its own ClosePath, so contours stay separate subpaths.
                path.ClosePath();
            }

            return path;
        }

        /// <summary>
        /// Parses the glyph table's initial glyph data.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="index"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public static Glyph ParseGlyph(BinaryData data, int start, int index, Font font)
        {
            Parser p = new Parser(data, start);

            // Starts as an empty glyph; the header fields below overwrite the zeros.
            Glyph g = new Glyph(font, index, 0, 0, 0, 0, 0, null);

            // A positive contour count means a simple outline, zero means no outline, negative
            // means composite.
            g.NumberOfContours = p.ParseShort();
            g.XMin = p.ParseShort();
            g.YMin = p.ParseShort();
            g.XMax = p.ParseShort();
            g.YMax = p.ParseShort();

            if (g.NumberOfContours > 0)
            {
                List<int> endPtsOfContours = new List<int>();
                for (int i = 0; i < g.NumberOfContours; i++)
                {
                    // The value of an endpoint is equal to the index of the last point of the contour, in point-number order,
                    // within the logical array of points that represent the total glyph.
                    endPtsOfContours.Add(p.ParseUShort());
                }

                // The instruction bytes are read to step past them to the flags, and are kept on
                // the glyph.
                ushort instructionLength = p.ParseUShort();
                g.Instructions = new List<byte>();
                for (int i = 0; i < instructionLength; i++)
                {
                    g.Instructions.Add(p.ParseByte());
                }

                // Endpoints are point indices, so the last one plus one is the point count.
                // Example: endpoints [3, 9] give 10 points.
                int numPoints = endPtsOfContours[endPtsOfContours.Count - 1] + 1;

                List<byte> flags = new List<byte>();
                for (int i = 0; i < numPoints; i++)
                {
                    byte f = p.ParseByte();
                    flags.Add(f);
                    // Bit 3 means the next byte repeats this flag that many more times. Each copy
                    // advances i so the loop counts points, not bytes.
                    if ((f & 8) != 0)
                    {
                        byte repeatCount = p.ParseByte();
                        for (int j = 0; j < (int)repeatCount; j++)
                        {
                            flags.Add(f);
                            i++;
                        }
                    }
                }

                // A repeat count that runs past the point count leaves extra flags and fails here.
                Check.Argument(flags.Count == numPoints, "Bad flags.");

                if (endPtsOfContours.Count > 0)
                {
                    List<ContourPoint> points = new List<ContourPoint>();

                    // Parse the points without the coordinates first.
                    if (numPoints > 0)
                    {
                        for (int i = 0; i < numPoints; i++)
                        {
                            byte flag = flags[i];

                            ContourPoint ctp = new ContourPoint();

                            // Bit 0:  If set, the point is on the curve; otherwise, it is off the curve.
                            ctp.OnCurve = ((flag & 1) != 0);

                            // IndexOf scans all endpoints for each point, which is linear per
                            // point.
                            ctp.LastPointOfContour = endPtsOfContours.IndexOf(i) >= 0;

                            points.Add(ctp);
                        }

                        // The points are filled in two passes because all x deltas are stored
                        // before any y delta. Each coordinate is relative to the previous point's,
                        // starting from zero.
                        double previousX = 0;
                        for (int i = 0; i < numPoints; i++)
                        {
                            byte flag = flags[i];
                            ContourPoint ctp = points[i];

                            // x uses the short bit 1 and the same bit 4.
                            ctp.X = ParseGlyphCoordinate(p, flag, previousX, (1 << 1), (1 << 4));

                            previousX = ctp.X;
                            points[i] = ctp;
                        }

                        double previousY = 0;
                        for (int i = 0; i < numPoints; i++)
                        {
                            byte flag = flags[i];
                            ContourPoint ctp = points[i];

                            // y uses the short bit 2 and the same bit 5.
                            ctp.Y = ParseGlyphCoordinate(p, flag, previousY, (1 << 2), (1 << 5));

                            previousY = ctp.Y;
                            points[i] = ctp;
                        }
                    }

                    g.Points = points;
                }
                else
                {
                    g.Points = new List<ContourPoint>();
                }
            }
            else if (g.NumberOfContours == 0)
            {
                g.Points = new List<ContourPoint>();
            }
            else
            {
                // Points start empty here; ResolveComposite later appends the transformed
                // component points.
                g.IsComposite = true;
                g.Points = new List<ContourPoint>();
                g.Components = new List<GlyphComponent>();

                bool moreComponents = true;
                while (moreComponents)
                {
                    ushort flags = p.ParseUShort();

                    GlyphComponent c = GlyphComponent.Default;

                    c.Index = p.ParseUShort();

                    // Bit 0 selects 16-bit offsets; otherwise each offset is one byte.
                    if ((flags & 1) != 0)
                    {
                        c.DX = p.ParseShort();
                        c.DY = p.ParseShort();
                    }
                    else
                    {
                        c.DX = p.ParseChar();
                        c.DY = p.ParseChar();
                    }

                    // Bit 3 gives one uniform scale, bit 6 separate x and y scales, and bit 7 a
                    // full 2x2 matrix. Only the first set bit is honoured.
                    if ((flags & 8) != 0)
                    {
                        c.XScale = c.YScale = p.ParseF2Dot14();
                    }
                    else if ((flags & 64) != 0)
                    {
                        c.XScale = p.ParseF2Dot14();
                        c.YScale = p.ParseF2Dot14();
                    }
                    else if ((flags & 128) != 0)
                    {
                        c.XScale = p.ParseF2Dot14();
                        c.Scale01 = p.ParseF2Dot14();
                        c.Scale10 = p.ParseF2Dot14();
                        c.YScale = p.ParseF2Dot14();
                    }

                    g.Components.Add(c);

                    // Bit 5 marks that another component record follows.
                    moreComponents = ((flags & (1 << 5)) != 0);
                }
            }

            return g;
        }

        /// <summary>
        /// Transform a contour point list according to a transformation matrix.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static List<ContourPoint> TransformPoints(List<ContourPoint> points, GlyphComponent transform)
        {
            // The input list is not modified; a new list of transformed points is returned.
            List<ContourPoint> forShadow = new List<ContourPoint>();

            for (int i = 0; i < points.Count; i++)
            {
                ContourPoint p = points[i];

                // Applies an affine map: x' = XScale*x + Scale01*y + DX and y' = Scale10*x +
                // YScale*y + DY.
                ContourPoint newPoint = new ContourPoint
                    (
                    transform.XScale * p.X + transform.Scale01 * p.Y + transform.DX,
                    transform.Scale10 * p.X + transform.YScale * p.Y + transform.DY,
                    p.LastPointOfContour,
                    p.OnCurve
                    );

                forShadow.Add(newPoint);
            }

            return forShadow;
        }

        /// <summary>
        /// Parses the glyph table with indirections from the loca table.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="loca"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public static GlyfTable Parse(BinaryData data, int start, LocaTable loca, Font font)
        {
            List<Glyph> glyphs = new List<Glyph>();

            // Loca holds one more offset than there are glyphs, so glyph i spans offset i up to
            // offset i+1.
            for (int i = 0; i < loca.Count - 1; i++)
            {
                uint offset = loca[i];
                uint nextOffset = loca[i + 1];

                // Equal neighbouring offsets mean zero bytes of data. Such a glyph still takes a
                // slot so indices stay aligned with glyph ids.
                if (offset != nextOffset)
                {
                    glyphs.Add(ParseGlyph(data, (int)(start + offset), i, font));
                }
                else
                {
                    // Empty glyph, no data.
                    glyphs.Add(new Glyph(font, i, 0, 0, 0, 0, 0, null));
                }
            }

            HashSet<int> resolved = new HashSet<int>();
            for (int i = 0; i < glyphs.Count; i++)
            {
                Glyph g = glyphs[i];

                // Composites must be merged before the path is built, because their own point list
                // is empty until then.
                ResolveComposite(glyphs, i, resolved);

                g.Path = GetPath(g.Points);
            }

            GlyfTable gt = new GlyfTable();
            gt.glyphs = glyphs;

            return gt;
        }

        private static void ResolveComposite(List<Glyph> glyphs, int index, HashSet<int> resolved)
        {
            Glyph g = glyphs[index];

            // Add returns false for a glyph already handled. This stops a second merge from
            // appending the points twice, and ends recursion on component cycles.
            if (!g.IsComposite || !resolved.Add(index))
            {
                return;
            }

            for (int j = 0; j < g.Components.Count; j++)
            {
                GlyphComponent c = g.Components[j];
                // Nested composites are resolved first so their points are complete before being
                // copied.
                ResolveComposite(glyphs, c.Index, resolved);
                Glyph comp = glyphs[c.Index];

                if (comp.Points != null)
                {
                    List<ContourPoint> transformedPoints = TransformPoints(comp.Points, c);
                    g.Points.AddRange(transformedPoints);
                }
            }
        }
    }
}
