/*
 * Holds a polygon as an ordered list of rings of points, with an optional spatial reference and
 * HasZ, HasM and HasIDs flags that are only stored and copied. The text form is XML. ToString
 * writes a Polygon element holding the spatial reference WKT and one Ring element per ring with
 * each point's own text. The string constructor reads Ring, SpatialReference, X, Y, M and Z
 * elements back. Extents, equality and the SQL Server conversions all walk the rings in stored
 * order, and the conversions use ring orientation to group holes into polygons. Relation tests go
 * to SpatialOperations.
 */
using Proxies;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.SqlServer.Types;

namespace DordeZa.Data.GeoDataTypes
{
    [XmlRoot(ElementName="Polygon")]
    [Serializable]
    public sealed class Polygon : MarshalByRefObject, IGeometry, ICloneable, ISpatialOperator
    {
        /// <summary>
        /// Set from SpatialReference text, the SpatialRef setter or Clone, and may stay null; both
        /// SQL conversions take the SRID from its WKID.
        /// </summary>
        private SpatialReference m_sr;
        /// <summary>
        /// Ring order matters: Equals compares rings by position, and the SQL conversions attach
        /// each counter-clockwise ring to the polygon opened before it.
        /// </summary>
        private List<Ring> m_pRings;
        /// <summary>
        /// Reads forward only and keeps the name of the last start element, so each text node is
        /// matched to that element by a case-insensitive compare.
        /// </summary>
        public Polygon(string pStr)
        {
            // These start at 0, so a point whose X, Y or M element comes before any value is read
            // gets 0 there.
            double m = 0, y = 0, x = 0;
            this.m_hasZ = false;
            this.m_hasM = false;
            this.m_hasIDs = false;
            this.m_pRings = new List<Ring>();
            XmlTextReader _reader = null;
            string _element = null;
            Ring _ring = null;
            //Convert the string to a XmlReader to simplify reading
            TextReader tr = new StringReader(pStr);
            _reader = new XmlTextReader(tr);
            while (_reader.Read())
            {
                switch (_reader.NodeType)
                {
                    case XmlNodeType.Element:
                        _element = _reader.Name;
                        // Each Ring element starts a new ring, added to the polygon at once.
                        if (string.Compare(_element, "Ring", true) == 0)
                        {
                            _ring = new Ring();
                            this.Add(_ring);
                        }
                        break;
                    case XmlNodeType.Text:
                        // Each SpatialReference text node replaces the reference with a new proxy.
                        // Points read before it keep the earlier value, or null, because each
                        // point copies m_sr when it is created.
                        if (string.Compare(_element, "SpatialReference", true) == 0)
                        {
                            this.m_sr = new Proxies.GeographicCoordinateSystem();
                            this.m_sr.WKT = _reader.Value;
                        }
                        else if (string.Compare(_element, "X", true) == 0)
                        {
                            // X, Y and M are remembered until the Z value, written last, arrives;
                            // a point is only created on Z, so a point without a Z element is
                            // dropped.
                            x = double.Parse(_reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (string.Compare(_element, "Y", true) == 0)
                        {
                            y = double.Parse(_reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (string.Compare(_element, "M", true) == 0)
                        {
                            m = double.Parse(_reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (string.Compare(_element, "Z", true) == 0)
                        {
                            var z = double.Parse(_reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                            // Values parsed earlier carry over, so a point missing M reuses the
                            // previous point's M.
                            Point p = new Point(x, y, m, z);
                            p.SpatialRef = this.m_sr;
                            // The point goes into the ring most recently started.
                            _ring.Add(p);
                        }
                        break;
                    default:
                        //Not expected
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the array's elements into a new list, so later changes to the array don't affect
        /// the polygon, but the Ring objects themselves are shared.
        /// </summary>
        public Polygon(Ring[] pRings)
        {
            m_hasZ = false;
            m_hasM = false;
            m_hasIDs = false;
            this.m_pRings = new List<Ring>();
            for (int rindex = 0; rindex <= pRings.Length - 1; rindex++)
            {
                this.m_pRings.Add(pRings[rindex]);
            }
        }

        /// <summary>
        /// The three flags are only set to false, assigned through the properties and copied by
        /// Clone; nothing here derives them from the points.
        /// </summary>
        private Boolean m_hasZ = false;
        private Boolean m_hasM = false;
        private Boolean m_hasIDs = false;
        /// <summary>
        /// Leaves no spatial reference and no rings; the flags keep their false initial values.
        /// </summary>
        public Polygon()
        {
            this.m_pRings = new List<Ring>();
        }

        /// <summary>
        /// Point text goes in through WriteRaw with no escaping, so the output parses only if each
        /// point's ToString is well-formed XML. An empty ring is written as an empty Ring element,
        /// which the string constructor turns back into an empty ring.
        /// </summary>
        public sealed override string ToString()
        {
            XmlTextWriter xw = null;
            int p;
            int r;
            PointCollection _points = null;            
            StringBuilder builder = new StringBuilder();
            StringWriter sw = new StringWriter(builder);

            xw = new XmlTextWriter(sw);
            xw.WriteStartElement("Polygon");
            xw.WriteStartElement("SpatialReference");
            // The spatial reference's WKT, which the string constructor reads back; nothing when
            // no spatial reference is set.
            xw.WriteRaw(this.m_sr?.WKT);
            xw.WriteEndElement();

            //Write rings
            for (r = 0; r <= this.m_pRings.Count - 1; r++)
            {
                xw.WriteStartElement("Ring");
                _points = m_pRings[r].Points;
                //Write all the points within the ring
                for (p = 0; p <= _points.Count - 1; p++)
                {
                    Point _pt = _points[p];
                    xw.WriteRaw(_pt.ToString());
                }
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
            string returnStr = builder.ToString();
            return returnStr;
        }

        /// <summary>
        /// No null or duplicate check, so the same ring object can be added twice.
        /// </summary>
        public void Add(Ring ring)
        {
            m_pRings.Add(ring);
        }

        /// <summary>
        /// The getter builds a new array on each call, so editing it doesn't change the polygon.
        /// The setter copies the references into a fresh list.
        /// </summary>
        public Ring[] Rings
        {
            get
            {
                Ring[] retRings = m_pRings.ToArray();
                return retRings;
            }
            set
            {
                this.m_pRings = new List<Ring>();
                for (int r = 0; r <= value.Length - 1; r++)
                {
                    m_pRings.Add(value[r]);
                }
            }
        }
        /// <summary>
        /// Flattens every ring's points, in ring order and then point order, into a new array; the
        /// extent methods read from it.
        /// </summary>
        public Point[] Points
        {
            get
            {
                int p;
                PointCollection _points = null;                
                List<Point> retPoints = new List<Point>();
                for (int r = 0; r <= this.Rings.Length - 1; r++)
                {
                    _points = m_pRings[r].Points;
                    for (p = 0; p <= _points.Count - 1; p++)
                    {
                        Point _pt = _points[p];
                        retPoints.Add(_pt);
                    }
                }
                Point[] retPointArray = retPoints.ToArray();
                return retPointArray;
            }
        }
        public Proxies.SpatialReference SpatialRef
        {
            get
            {
                return m_sr;
            }
            set
            {
                m_sr = value;
            }
        }
        /// <summary>
        /// Writes through the pointers only when there is at least one point. With no points, the
        /// targets keep whatever they held before.
        /// </summary>
        public unsafe void GetExtent(double* pXMin, double* pYMin, double* pXMax, double* pYMax)
        {
            Point[] _points = Points;
            Envelope _env = Envelope.Empty;
            if ((_points.Length > 0))
            {
                _env.Inflate(_points);
                _env.GetExtent(pXMin, pYMin, pXMax, pYMax);
            }
            
        }
        /// <summary>
        /// Results start from the first M that is a number, so for M values 3 and 7 the result is
        /// min 3, max 7; with no such M both stay NaN.
        /// </summary>
        public unsafe void GetMExtent(double* pMMin, double* pMMax)
        {
            // NaN serves as "nothing found yet", and the IsNaN tests on minM and maxM take the
            // first numeric M, since any comparison against NaN is false.
            double _m = 0;
            int i;
            double maxM = 0, minM = 0;
            Point[] _points = null;

            // Both targets are required. A null one throws before anything is written.
            if (pMMin == null || pMMax == null)
            {
                throw new System.Exception("Invalid args");
            }

            *pMMax = double.NaN;
            *pMMin = double.NaN;
            minM = double.NaN;
            maxM = double.NaN;
            _points = Points;
            for (i = 0; i <= _points.Length - 1; i++)
            {
                _m = _points[i].M;
                // Points without an M are skipped entirely and never reset a bound.
                if (double.IsNaN(_m))
                {
                    continue;
                }

                if ((_m < minM) || double.IsNaN(minM))
                {
                    minM = _m;
                }

                if ((_m > maxM) || double.IsNaN(maxM))
                {
                    maxM = _m;
                }
            }

            *pMMin = minM;
            *pMMax = maxM;
        }

        /// <summary>
        /// Same scheme as the M extent, so Z values -2 and -5 give min -5, max -2.
        /// </summary>
        public unsafe void GetZExtent(double* pZMin, double* pZMax)
        {
            double _z = 0;
            int i;
            double maxZ = 0, minZ = 0;
            Point[] _points = null;

            // The same precondition as the M extent, and the same NaN start value.
            if (pZMin == null || pZMax == null)
            {
                throw new Exception("Invalid args");
            }

            *pZMax = double.NaN;
            *pZMin = double.NaN;
            minZ = double.NaN;
            maxZ = double.NaN;
            _points = Points;
            for (i = 0; i <= _points.Length - 1; i++)
            {
                _z = _points[i].Z;
                // NaN Z values are skipped, so a mix such as Z values NaN and 4 gives min 4 and
                // max 4.
                if (double.IsNaN(_z))
                {
                    continue;
                }

                if ((_z < minZ) || double.IsNaN(minZ))
                {
                    minZ = _z;
                }

                if ((_z > maxZ) || double.IsNaN(maxZ))
                {
                    maxZ = _z;
                }
            }

            *pZMin = minZ;
            *pZMax = maxZ;
        }

        /// <summary>
        /// Always the polygon type, whatever the rings hold.
        /// </summary>
        public GeometryType GeometryType
        {
            get { return GeometryType.GeometryTypePolygon; }
        }

        public Boolean HasM
        {
            // U1 marshals the bool as one byte for interop callers; HasZ and HasIDs do the same.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_hasM; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_hasM = value; }
        }

        public Boolean HasZ
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_hasZ; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_hasZ = value; }
        }

        public Boolean HasIDs
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_hasIDs; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_hasIDs = value; }
        }
        /// <summary>
        /// Deep-copies the rings; the clone shares the spatial reference and copies the HasM, HasZ
        /// and HasIDs flags.
        /// </summary>
        public Object Clone()
        {
            // Each ring is cloned through Ring.Clone before the new polygon is built around the
            // copies.
            Ring _clonedRing = null;
            List<Ring> clonedRings = new List<Ring>();

            for (int r = 0; r <= m_pRings.Count - 1; r++)
            {
                _clonedRing = (Ring)this.m_pRings[r].Clone();
                clonedRings.Add(_clonedRing);
            }

            Polygon _gPoly = new Polygon(clonedRings.ToArray());
            _gPoly.m_sr = this.m_sr;
            _gPoly.m_hasZ = this.m_hasZ;
            _gPoly.m_hasM = this.m_hasM;
            _gPoly.m_hasIDs = this.m_hasIDs;

            object retPoly = _gPoly;
            return retPoly;          
        }

        #region Methods

        /// <summary>
        /// Hides object.Equals(object, object) and dispatches to obj1's instance Equals. obj1 must
        /// be a non-null Polygon, because the result of the cast is dereferenced directly.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Equals(object obj1, object obj2)
        {
            Polygon _gPoly = obj1 as Polygon;
            bool retValue = _gPoly.Equals(obj2);
            return retValue;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool Equals(object obj)
        {
            // obj must be non-null. Because Polygon is sealed, this exact type match is the same
            // as testing for Polygon.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            Polygon _inpoly = obj as Polygon;
            Ring[] _inRings = _inpoly.Rings;


            // Rings are compared by position, so both polygons need the same number of rings.
            if (_inRings.Length != this.m_pRings.Count)
            {
                return false;
            }
            for (int r = 0; r < this.m_pRings.Count; r++)
            {
                // Ring equality is whatever Ring.Equals decides.
                if (!this.Rings[r].Equals(_inRings[r]))
                {
                    return false;
                }
            }

            // object.Equals treats two null references as equal and otherwise calls the first
            // reference's Equals.
            if (!object.Equals(this.SpatialRef, _inpoly.SpatialRef))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the XML text, so it changes whenever rings or points change.
        /// </summary>
        public sealed override int GetHashCode()
        {
            int retValue = this.ToString().GetHashCode();
            return retValue;
        }

        #endregion Methods

        /// <summary>
        /// Constructs a 'SqlGeography' from Polygon
        /// </summary>
        /// <returns>SqlGeography</returns>
        public SqlGeography ToSqlGeography()
        {
            // SqlGeographyBuilder takes latitude first, so Y is passed before X throughout.
            SqlGeographyBuilder r_builder = new SqlGeographyBuilder();
            int p;
            Ring _ring = null;
            r_builder.SetSrid(m_sr.WKID);
            // A clockwise ring starts a new polygon within one MultiPolygon; a counter-clockwise
            // ring is a hole and becomes an interior ring of the polygon before it.
            r_builder.BeginGeography(Microsoft.SqlServer.Types.OpenGisGeographyType.MultiPolygon);
            bool _open = false;
            for (int r = 0; r < m_pRings.Count; r++)
            {
                _ring = m_pRings[r];
                int PointsLength = _ring.Points.Count;
                if (PointsLength == 0)
                {
                    continue;
                }

                // The first non-empty ring always opens a polygon, whatever its orientation; after
                // that only a clockwise ring closes the current polygon and opens the next one.
                // For rings clockwise, counter-clockwise, clockwise, the result is two polygons,
                // the first with one hole.
                if (!_open || IsClockwise(_ring))
                {
                    if (_open)
                    {
                        r_builder.EndGeography();
                    }
                    r_builder.BeginGeography(Microsoft.SqlServer.Types.OpenGisGeographyType.Polygon);
                    _open = true;
                }

                // The points are emitted from last to first, which reverses each ring's direction;
                // for stored points A, B, C, A the figure is A, C, B, A.
                var _point = _ring.Points[PointsLength - 1];
                // Z and M are passed only when both are numbers; a point with just one of them
                // loses both.
                if (!Double.IsNaN(_point.Z) && !Double.IsNaN(_point.M))
                {
                    r_builder.BeginFigure(_point.Y, _point.X, _point.Z, _point.M);
                }
                else
                {
                    r_builder.BeginFigure(_point.Y, _point.X);
                }

                for (p = PointsLength - 2; p >= 0; p += -1)
                {
                    var pt = _ring.Points[p];
                    if (!double.IsNaN(pt.Z) && !double.IsNaN(pt.M))
                    {
                        r_builder.AddLine(pt.Y, pt.X, pt.Z, pt.M);
                    }
                    else
                    {
                        r_builder.AddLine(pt.Y, pt.X);
                    }
                }

                r_builder.EndFigure();
            }

            // _open is still false only when every ring is empty; then an empty MultiPolygon is
            // begun and ended.
            if (_open)
            {
                r_builder.EndGeography();
            }
            r_builder.EndGeography();
            SqlGeography retGeom = r_builder.ConstructedGeography;
            return retGeom;
        }
        /// <summary>
        /// Constructs a 'SqlGeometry' from Polygon
        /// </summary>
        /// <returns>SqlGeometry</returns>
        public SqlGeometry ToSqlGeometry()
        {
            // Mirrors the geography conversion, but passes X before Y and keeps the stored point
            // order instead of reversing it.
            SqlGeometryBuilder r_builder = new SqlGeometryBuilder();
            int p;
            Ring _ring = null;
            r_builder.SetSrid(m_sr.WKID);
            r_builder.BeginGeometry(Microsoft.SqlServer.Types.OpenGisGeometryType.MultiPolygon);
            bool _open = false;
            //Create all the rings; a counter-clockwise ring is a hole of the polygon before it
            for (int r = 0; r < m_pRings.Count; r++)
            {
                _ring = m_pRings[r];
                // Empty rings are skipped before the orientation test, so they never open or close
                // a polygon.
                int PointsLength = _ring.Points.Count;
                if (PointsLength == 0)
                {
                    continue;
                }
                else
                {
                    if (!_open || IsClockwise(_ring))
                    {
                        if (_open)
                        {
                            r_builder.EndGeometry();
                        }
                        r_builder.BeginGeometry(Microsoft.SqlServer.Types.OpenGisGeometryType.Polygon);
                        _open = true;
                    }
                    // The figure starts at the first stored point, and every later point adds a
                    // line from the one before it.
                    Point _point = _ring.Points[0];
                    //If there are measures and z values, we need to take this into account
                    if (!double.IsNaN(_point.Z) && !double.IsNaN(_point.M))
                    {
                        r_builder.BeginFigure(_point.X, _point.Y, _point.Z, _point.M);
                    }
                    else
                    {
                        r_builder.BeginFigure(_point.X, _point.Y);
                    }

                    for (p = 1; p < PointsLength; p++)
                    {
                        Point pt = _ring.Points[p];
                        if (!double.IsNaN(pt.Z) && !double.IsNaN(pt.M))
                        {
                            r_builder.AddLine(pt.X, pt.Y, pt.Z, pt.M);
                        }
                        else
                        {
                            r_builder.AddLine(pt.X, pt.Y);
                        }
                    }
                    r_builder.EndFigure();
                }
            }

            if (_open)
            {
                r_builder.EndGeometry();
            }
            r_builder.EndGeometry();
            SqlGeometry retGeom = r_builder.ConstructedGeometry;
            return retGeom;
        }

        /// <summary>
        /// True when the ring runs clockwise, as the outer rings of a shape do; holes run
        /// counter-clockwise.
        /// </summary>
        private static bool IsClockwise(Ring ring)
        {
            // Sums (b.X − a.X)·(b.Y + a.Y) over every edge, including the wrap-around from the
            // last point to the first. For the square (0,0),(0,1),(1,1),(1,0), only the top edge
            // adds 1·2, so the sum is 2, which counts as clockwise. An empty or zero-area ring
            // gives 0 and counts as counter-clockwise.
            double sum = 0;
            PointCollection _points = ring.Points;
            for (int p = 0; p < _points.Count; p++)
            {
                // The modulo closes the ring; if the last point repeats the first, that edge has
                // zero length and adds 0.
                Point a = _points[p], b = _points[(p + 1) % _points.Count];
                sum += (b.X - a.X) * (b.Y + a.Y);
            }
            return sum > 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Disjoint(IGeometry pGeometry)
        {
            // Every relation test goes to SpatialOperations with this polygon as the first operand.
            Boolean _pDisjoint = SpatialOperations.Disjoint(this, pGeometry);
            return _pDisjoint;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Touches(IGeometry pGeometry)
        {
            // Passes through SpatialOperations.Touches unchanged, with no check on the argument
            // here.
            Boolean _pTouches = SpatialOperations.Touches(this, pGeometry);
            return _pTouches;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Within(IGeometry pGeometry)
        {
            Boolean _pWithin = SpatialOperations.Within(this, pGeometry);
            return _pWithin;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(IGeometry pGeometry)
        {
            Boolean _pContains = SpatialOperations.Contains(this, pGeometry);
            return _pContains;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Crosses(IGeometry pGeometry)
        {
            Boolean _pCrosses = SpatialOperations.Crosses(this, pGeometry);
            return _pCrosses;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Overlaps(IGeometry pGeometry)
        {
            Boolean _pOverlaps = SpatialOperations.Overlaps(this, pGeometry);
            return _pOverlaps;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(IGeometry pGeometry)
        {
            // Passes through SpatialOperations.Intersects, like the other relation tests.
            Boolean _pIntersects = SpatialOperations.Intersects(this, pGeometry);
            return _pIntersects;
        }

    }

}
