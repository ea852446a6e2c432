using System;
using System.Collections.Generic;
using Nts = NetTopologySuite.Geometries;

namespace DordeZa.Data.GeoDataTypes
{
    /// <summary>
    /// The seven relations between any two geometries of this library (Point, MultiPoint,
    /// Polyline, Polygon, Envelope and MultiPatch), computed by NetTopologySuite. Every geometry
    /// implements ISpatialOperator by calling these with itself as the first operand.
    /// </summary>
    /// <remarks>
    /// Only X and Y take part: Z, M and the spatial references are not looked at, so both shapes
    /// must be given in the same coordinate system. The relations follow the OGC meaning; for
    /// example, a point on an envelope's edge touches it but is not within it.
    /// </remarks>
    public static class SpatialOperations
    {
        private static readonly Nts.GeometryFactory m_factory = new Nts.GeometryFactory();

        public static bool Intersects(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Intersects(ToNts(pGeometry2));
        }

        public static bool Overlaps(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Overlaps(ToNts(pGeometry2));
        }

        public static bool Crosses(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Crosses(ToNts(pGeometry2));
        }

        /// <summary>
        /// True when pGeometry2 lies in pGeometry1 and the interiors meet.
        /// </summary>
        public static bool Contains(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Contains(ToNts(pGeometry2));
        }

        /// <summary>
        /// True when pGeometry1 lies in pGeometry2 and the interiors meet.
        /// </summary>
        public static bool Within(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Within(ToNts(pGeometry2));
        }

        public static bool Touches(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Touches(ToNts(pGeometry2));
        }

        public static bool Disjoint(IGeometry pGeometry1, IGeometry pGeometry2)
        {
            return ToNts(pGeometry1).Disjoint(ToNts(pGeometry2));
        }

        /// <summary>
        /// Builds the NetTopologySuite shape of a geometry. A Polyline's paths become one
        /// MultiLineString (paths with fewer than two points are left out). The rings of a Polygon
        /// or MultiPatch are combined by the even-odd rule, so a ring inside another one is a hole
        /// whatever its orientation.
        /// </summary>
        private static Nts.Geometry ToNts(IGeometry pGeometry)
        {
            int i;
            Point pt;
            Envelope env;
            MultiPoint pMultiPoint = null;
            Polyline pPolyline = null;
            Polygon pPolygon = null;
            MultiPatch pMultiPatch = null;
            Path[] pPaths = null;
            List<Nts.LineString> pLines = null;

            if (pGeometry is Point)
            {
                pt = (Point)pGeometry;
                if (pt.IsEmpty)
                {
                    return m_factory.CreatePoint();
                }
                return m_factory.CreatePoint(new Nts.Coordinate(pt.X, pt.Y));
            }
            if (pGeometry is Envelope)
            {
                env = (Envelope)pGeometry;
                if (env.IsEmpty)
                {
                    return m_factory.CreatePolygon();
                }
                // Left..Right and Bottom..Top, whatever the signs of width and height.
                return m_factory.ToGeometry(new Nts.Envelope(env.Left, env.Right, env.Bottom, env.Top));
            }

            pMultiPoint = pGeometry as MultiPoint;
            if (pMultiPoint != null)
            {
                return m_factory.CreateMultiPointFromCoords(ToCoordinates(pMultiPoint.ToArray()));
            }

            pPolyline = pGeometry as Polyline;
            if (pPolyline != null)
            {
                pLines = new List<Nts.LineString>();
                pPaths = pPolyline.Paths;
                for (i = 0; i < pPaths.Length; i++)
                {
                    if (pPaths[i].Points.Count < 2)
                    {
                        continue;
                    }
                    pLines.Add(m_factory.CreateLineString(ToCoordinates(pPaths[i].Points.Points.ToArray())));
                }
                return m_factory.CreateMultiLineString(pLines.ToArray());
            }

            pPolygon = pGeometry as Polygon;
            if (pPolygon != null)
            {
                return FromRings(pPolygon.Rings);
            }

            pMultiPatch = pGeometry as MultiPatch;
            if (pMultiPatch != null)
            {
                return FromRings(pMultiPatch.Rings);
            }

            throw new ArgumentException("Unsupported geometry type.", "pGeometry");
        }

        private static Nts.Geometry FromRings(Ring[] pRings)
        {
            int i;
            Nts.Geometry pResult = m_factory.CreatePolygon();
            List<Nts.Coordinate> pCoords = null;

            for (i = 0; i < pRings.Length; i++)
            {
                pCoords = new List<Nts.Coordinate>(ToCoordinates(pRings[i].Points.Points.ToArray()));
                // A ring that does not end where it starts is closed here.
                if (pCoords.Count > 0 && !pCoords[0].Equals2D(pCoords[pCoords.Count - 1]))
                {
                    pCoords.Add(pCoords[0].Copy());
                }
                // A closed ring needs at least three distinct points.
                if (pCoords.Count < 4)
                {
                    continue;
                }
                pResult = pResult.SymmetricDifference(m_factory.CreatePolygon(pCoords.ToArray()));
            }
            return pResult;
        }

        private static Nts.Coordinate[] ToCoordinates(Point[] pPoints)
        {
            int i;
            Nts.Coordinate[] pCoords = new Nts.Coordinate[pPoints.Length];

            for (i = 0; i < pPoints.Length; i++)
            {
                pCoords[i] = new Nts.Coordinate(pPoints[i].X, pPoints[i].Y);
            }
            return pCoords;
        }
    }
}
