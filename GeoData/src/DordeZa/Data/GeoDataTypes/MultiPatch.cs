/*
 * Represents a shape made of rings of points sharing one spatial reference. It converts that shape
 * to and from XML text and to SQL Server geometry and geography values. The string constructor
 * reads Ring, SpatialReference and coordinate elements with an XmlTextReader, and ToString writes
 * Ring and SpatialReference elements under a Polygon root. Rings live in one list that Rings,
 * Points, the extent methods and the conversions read; Points flattens every ring in order and is
 * what GetExtent, GetMExtent and GetZExtent scan. Cloning copies each ring, and the spatial
 * predicates hand this shape to SpatialOperations.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.IO;

namespace DordeZa.Data.GeoDataTypes
{
    [Serializable, System.Xml.Serialization.XmlRoot(ElementName = "MultiPatch")]
    public sealed class MultiPatch : MarshalByRefObject, IGeometry, ICloneable, ISpatialOperator
    {
       
        #region Fields
        /// <summary>
        /// Rings in the order they were added; ToString, Equals and both SQL conversions keep that
        /// order.
        /// </summary>
        private List<Ring> m_pRings = null;
        /// <summary>
        /// Shared by reference with clones and with points read by the string constructor;
        /// ToSqlGeometry and ToSqlGeography read its WKID as the SRID.
        /// </summary>
        private Proxies.SpatialReference m_sr = null;
        /// <summary>
        /// The three flags are stored and returned only; nothing in this class sets them from the
        /// points, and the string and ring-array constructors reset them to false.
        /// </summary>
        private bool m_hasZ = false;
        private bool m_hasM = false;
        private bool m_hasIDs = false;
        #endregion //Fields

        #region Constructors
        /// <summary>
        /// Parses the XML in one forward pass. name holds the most recent start element, and each
        /// Text node is assigned by that name, so X, Y and M values wait in locals until a Z value
        /// arrives and adds a Point to the most recent ring. Values not repeated for a later point
        /// keep what the previous point had: X 1, Y 2, M 3, Z 4 then X 5, Z 6 gives points
        /// (1,2,3,4) and (5,2,3,6). Element names are matched ignoring case, and the root element's
        /// name is not checked.
        /// </summary>
        public MultiPatch(string pStr)
        {
            XmlTextReader pXmlRdr;
            string name;
            Ring ring;
            TextReader sr;

            pXmlRdr = null;
            name = null;
            ring = null;

            sr = new StringReader(pStr);

            // XML document pointer.
            pXmlRdr = new XmlTextReader(sr);

            this.m_hasM = false;
            this.m_hasZ = false;
            this.m_hasIDs = false;
            this.m_pRings = new List<Ring>();
            Point pPoint;
            double M = 0;
            double x =0, y = 0, z = 0;
            int nodeNum;
            XmlNodeType nType;

            nodeNum = 0;
            // read til done
            while (pXmlRdr.Read()) // sets position..
            {
                nType = pXmlRdr.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        name = pXmlRdr.Name;
                        // Each Ring element starts a new ring, added to the shape at once.
                        if (String.Compare(name, "Ring", true) == 0)
                        {
                            ring = new Ring();
                            this.Add(ring);
                        }
                        break;
                    case XmlNodeType.Text:
                        if (String.Compare(name, "SpatialReference", true) == 0)
                        {
                            // Any SpatialReference text becomes a GeographicCoordinateSystem whose
                            // WKT is the raw text; a later SpatialReference element replaces it.
                            this.m_sr = new Proxies.GeographicCoordinateSystem();
                            this.m_sr.WKT = pXmlRdr.Value;
                        }
                        else if (String.Compare(name, "X", true) == 0)
                        {
                            // Numbers are read in the invariant culture, as Point.ToString writes
                            // them.
                            x = Double.Parse(pXmlRdr.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (String.Compare(name, "Y", true) == 0)
                        {
                            y = Double.Parse(pXmlRdr.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (String.Compare(name, "M", true) == 0)
                        {
                            M = Double.Parse(pXmlRdr.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (String.Compare(name, "Z", true) == 0)
                        {
                            // Z is written last, so the point is complete once it is read.
                            z = Double.Parse(pXmlRdr.Value, System.Globalization.CultureInfo.InvariantCulture);
                            pPoint = new Point(x, y, M, z);
                            // Each point gets the reference set so far, so a SpatialReference
                            // element must come before the points for them to carry it; points
                            // read earlier keep the older one.
                            pPoint.SpatialRef = this.m_sr;
                            ring.Add(pPoint);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the array's entries into a new list, so replacing entries in the array later
        /// leaves the shape unchanged.
        /// </summary>
        public MultiPatch(Ring[] pRings)
        {
            this.m_hasM = false;
            this.m_hasZ = false;
            this.m_hasIDs = false;
            this.m_pRings = new List<Ring>();

            for (int i = 0; i < pRings.Length; i++)
                this.m_pRings.Add(pRings[i]);
        }


        /// <summary>
        /// Leaves the spatial reference null; SpatialRef must be set before ToSqlGeometry or
        /// ToSqlGeography, which read its WKID.
        /// </summary>
        public MultiPatch()
        {
            this.m_pRings = new List<Ring>();
        }


        #endregion //Constructors

        #region Methods
        /// <summary>
        /// Writes a "Polygon" root holding the spatial reference's WKT (nothing when m_sr is not
        /// set) and one Ring element per ring. The WKT and each point's text are written raw,
        /// without escaping, so they must already be valid XML.
        /// </summary>
        public override string ToString()
        {
            XmlTextWriter pXml;
            int i, j;


            PointCollection pPoints;
            string retVal;
            StringBuilder strBuilder=null;
            StringWriter writer=null;

            pXml = null;
            pPoints = null;

            strBuilder = new StringBuilder();
            writer = new StringWriter(strBuilder);
            
            pXml = new XmlTextWriter(writer);
            pXml.WriteStartElement("Polygon");
            {
                pXml.WriteStartElement("SpatialReference");
                pXml.WriteRaw(this.m_sr?.WKT);
                pXml.WriteEndElement();

                for (i = 0; i < this.m_pRings.Count; i++)
                {
                    pXml.WriteStartElement("Ring");
                    {
                        pPoints = this.m_pRings[i].Points;
                        for (j = 0; j < pPoints.Count; j++)
                        {
                            Point pPoint = pPoints[j];
                            // Each point contributes whatever its ToString writes, with nothing
                            // between points.
                            pXml.WriteRaw(pPoint.ToString());
                        }
                    }
                    pXml.WriteEndElement();
                }
            }
            pXml.WriteEndElement();

            retVal = strBuilder.ToString();

            return retVal;

        }

        #region IPolygon Members

        public void Add(Ring ring)
        {
            this.m_pRings.Add(ring);
        }

        /// <summary>
        /// The getter returns a new array on each call, so changing its entries does not change the
        /// shape; the setter replaces the list with the array's entries in order.
        /// </summary>
        public Ring[] Rings
        {
            get
            {
                Ring[] pRings = this.m_pRings.ToArray();
                return pRings;
            }
            set
            {
                this.m_pRings = new List<Ring>();
                for (int i = 0; i < value.Length; i++)
                    this.m_pRings.Add(value[i]);
            }
        }
        
        /// <summary>
        /// Flattens all rings in ring order, then point order; e.g. rings of 3 and 4 points give a
        /// 7-element array with the second ring's points at indexes 3 to 6.
        /// </summary>
        public Point[] Points
        {
            get
            {
                int i, j;
                PointCollection pPoints = null;
                List<Point> pPointList = null;

                pPointList = new List<Point>();

                for (i = 0; i < this.Rings.Length; i++)
                {
                    pPoints = this.m_pRings[i].Points;
                    for (j = 0; j < pPoints.Count; j++)
                    {
                        Point pPoint = pPoints[j];
                        pPointList.Add(pPoint);
                    }
                }

                Point[] pRetVal = pPointList.ToArray();

                return pRetVal;
            }
        }

        #endregion

        #region IGeometry Members

        public Proxies.SpatialReference SpatialRef
        {
            get
            {
                Proxies.SpatialReference pRef = this.m_sr;
                return pRef;
            }
            set
            {
                this.m_sr = value;
            }
        }

        /// <summary>
        /// Scans every point of every ring through Points, widens an initially empty envelope to
        /// cover them and lets the envelope write its bounds through the four pointers.
        /// </summary>
        public unsafe void GetExtent(double* pXMin, double* pYMin, double* pXMax, double* pYMax)
        {
            Point[] pPoints = null;
            Envelope pEnvelope;

            pPoints = this.Points;
            pEnvelope = Envelope.Empty;
            pEnvelope.Inflate(pPoints);

            pEnvelope.GetExtent(pXMin, pYMin, pXMax, pYMax);
        }

        /// <summary>
        /// min and max start as NaN and take the first value seen, so M values 5 and 9 give 5..9.
        /// NaN values are skipped. With no points, or only NaN values, the result is NaN..NaN.
        /// </summary>
        public unsafe void GetMExtent(double* pMMin, double* pMMax)
        {
            double M;
            int i;
            double max, min;
            Point[] points = null;

            // Both output pointers must be non-null; the check runs before anything is written
            // through them.
            if ((pMMin == null) || (pMMax == null))
                throw new Exception("Invalid args");

            *pMMax = Double.NaN;
            *pMMin = Double.NaN;

            min = Double.NaN;
            max = Double.NaN;
            points = Points;

            for (i = 0; i < points.Length; i++)
            {
                M = points[i].M;

                if (Double.IsNaN(M))
                    continue;

                // The IsNaN(min) test is what lets the first real value replace the NaN start,
                // since every comparison with NaN is false.
                if (M < min || Double.IsNaN(min))
                    min = M;

                if (M > max || Double.IsNaN(max))
                    max = M;
            }

            *pMMin = min;
            *pMMax = max;
        }

        /// <summary>
        /// Same rules as GetMExtent, applied to Z. For example, Z values -3 and -1 give -3..-1.
        /// </summary>
        public unsafe void GetZExtent(double* pZMin, double* pZMax)
        {
            double Z;

            int i;
            double max, min;
            Point[] points = null;

            if ((pZMin == null) || (pZMax == null))
                throw new Exception("Invalid args");

            *pZMax = Double.NaN;
            *pZMin = Double.NaN;

            min = Double.NaN;
            max = Double.NaN;
            points = Points;

            for (i = 0; i < points.Length; i++)
            {
                Z = points[i].Z;

                if (Double.IsNaN(Z))
                    continue;

                if (Z < min || Double.IsNaN(min))
                    min = Z;

                if (Z > max || Double.IsNaN(max))
                    max = Z;
            }

            *pZMin = min;
            *pZMax = max;
        }

        /// <summary>
        /// Reports the polygon type for every instance, matching the Polygon root that ToString
        /// writes.
        /// </summary>
        public GeometryType GeometryType
        {
            get
            {
                GeometryType pGeometryType = GeometryType.GeometryTypePolygon;
                return pGeometryType;
            }
        }

        public bool HasM
        {
            get
            {
                bool retVal = m_hasM;
                return retVal;
            }
            set
            {
                m_hasM = value;
            }
        }

        public bool HasZ
        {
            get
            {
                bool retVal = m_hasZ;
                return retVal;
            }
            set
            {
                m_hasZ = value;
            }
        }

        public bool HasIDs
        {
            get
            {
                bool retVal = m_hasIDs;
                return retVal;
            }
            set
            {
                m_hasIDs = value;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Each ring is copied through its own Clone. The clone shares the spatial reference and
        /// copies the HasZ, HasM and HasIDs flags.
        /// </summary>
        public object Clone()
        {
            List<Ring> pRings=null;
            MultiPatch pClone = null;
            Ring pRing = null;
            int i;
            
            pRings = new List<Ring>();

            for (i = 0; i < this.m_pRings.Count; i++)
            {
                pRing = (Ring) this.m_pRings[i].Clone();
                pRings.Add(pRing);
            }

            // The ring-array constructor resets the three flags to false, so they are copied back
            // after it.
            pClone = new MultiPatch(pRings.ToArray());
            pClone.m_sr = this.m_sr;
            pClone.m_hasZ = this.m_hasZ;
            pClone.m_hasM = this.m_hasM;
            pClone.m_hasIDs = this.m_hasIDs;
            
            return pClone;
        }

        #endregion

        #region IGeometry Members

        /// <summary>
        /// The result is the instance Equals of obj1, read as a MultiPatch, against obj2.
        /// </summary>
        public static bool Equals(object obj1, object obj2)
        {
            MultiPatch pPoly=null;

            pPoly = obj1 as MultiPatch;

            return pPoly.Equals(obj2);
        }

        /// <summary>
        /// Rings are compared pairwise by index, then the spatial references. obj must be non-null.
        /// Shapes with different numbers of rings are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            int i;
            bool retVal;
            MultiPatch pPoly = null;
            Ring[] pRings = null;
            

            // An exact type match is required; since the class is sealed this means obj is a
            // MultiPatch.
            if (obj.GetType() != this.GetType())
                retVal = false;
            else
            {
                pPoly = obj as MultiPatch;
                pRings = pPoly.Rings;
                retVal = pRings.Length == this.m_pRings.Count;

                for (i = 0; retVal && i < this.m_pRings.Count; i++)
                {
                    // Ring equality is whatever Ring.Equals decides, checked in index order; the
                    // first mismatch stops the loop.
                    if (this.Rings[i].Equals(pRings[i]) == false)
                    {
                        retVal = false;
                        break;
                    }
                }

                // object.Equals treats two null references as equal and one null as unequal before
                // calling the reference's own Equals.
                if (retVal && object.Equals(this.SpatialRef, pPoly.SpatialRef) == false)
                    retVal = false;
            }

            return retVal;
        }

        public override int GetHashCode()
        {
            // Derived from the XML text, so shapes that produce equal XML get equal hashes.
            int hash = this.ToString().GetHashCode();
            return hash;
        }

        #endregion
        /// <summary>
        /// Builds a MultiPolygon with one Polygon per non-empty ring, each ring a single figure,
        /// under the SRID taken from the spatial reference's WKID. Coordinates go in as latitude Y
        /// then longitude X, the order SqlGeographyBuilder takes. Points are fed from last to
        /// first: a ring stored as p0,p1,p2,p3 starts its figure at p3 and adds p2, p1, p0,
        /// reversing its orientation, and SqlGeography takes the area to the left of the direction
        /// of travel as the interior.
        /// </summary>
        public Microsoft.SqlServer.Types.SqlGeography ToSqlGeography()
        {
            Microsoft.SqlServer.Types.SqlGeographyBuilder builder = null;
            int i;
            int j;
            Ring ring=null;
            Point pPoint;
            int pCount;
            Point p;
            builder = new Microsoft.SqlServer.Types.SqlGeographyBuilder();
            builder.SetSrid(this.m_sr.WKID);
            builder.BeginGeography(Microsoft.SqlServer.Types.OpenGisGeographyType.MultiPolygon);
            for (i = 0; i < this.m_pRings.Count; i++)
            {
                ring = this.m_pRings[i];
                pCount = ring.Points.Count;
                // Rings with no points are skipped, so a shape whose rings are all empty yields a
                // MultiPolygon with no members.
                if (pCount == 0)
                    continue;
                builder.BeginGeography(Microsoft.SqlServer.Types.OpenGisGeographyType.Polygon);
                pPoint = ring.Points[pCount - 1];
                // Z and M are passed only when both are numbers; if either is NaN the point is
                // sent as 2D, e.g. Z 10 with M NaN drops both.
                if ((double.IsNaN(pPoint.Z) == false) && (double.IsNaN(pPoint.M) == false))
                    builder.BeginFigure(pPoint.Y, pPoint.X, pPoint.Z, pPoint.M);
                else
                    builder.BeginFigure(pPoint.Y, pPoint.X);
                for (j = pCount - 2; j >= 0; j--)
                {
                    p = ring.Points[j];
                    if ((double.IsNaN(p.Z)) == false && (double.IsNaN(p.M) == false))
                        builder.AddLine(p.Y, p.X, p.Z, p.M);
                    else
                        builder.AddLine(p.Y, p.X);
                }
                builder.EndFigure();
                builder.EndGeography();
            }
            builder.EndGeography();
            return builder.ConstructedGeography;
        }


        /// <summary>
        /// Same structure as ToSqlGeography, but in X, Y order and in stored point order: a 4-point
        /// ring starts its figure at p0 and adds lines to p1, p2 and p3. Empty rings are skipped,
        /// and Z and M are kept only when both are numbers.
        /// </summary>
        public Microsoft.SqlServer.Types.SqlGeometry ToSqlGeometry()
        {
            Microsoft.SqlServer.Types.SqlGeometryBuilder builder = null;
            int i;
            int j;
            Ring ring = null;
            Point pPoint;
            int pCount;
            Point p;
            builder = new Microsoft.SqlServer.Types.SqlGeometryBuilder();
            builder.SetSrid(this.m_sr.WKID);
            builder.BeginGeometry(Microsoft.SqlServer.Types.OpenGisGeometryType.MultiPolygon);
            for (i = 0; i < this.m_pRings.Count; i++)
            {
                ring = this.m_pRings[i];
                pCount = ring.Points.Count;
                if (pCount == 0)
                    continue;
                builder.BeginGeometry(Microsoft.SqlServer.Types.OpenGisGeometryType.Polygon);
                pPoint = ring.Points[0];
                if ((double.IsNaN(pPoint.Z) == false) && (double.IsNaN(pPoint.M) == false))
                    builder.BeginFigure(pPoint.X, pPoint.Y, pPoint.Z, pPoint.M);
                else
                    builder.BeginFigure(pPoint.X, pPoint.Y);
                for (j = 1; j < pCount; j++)
                {
                    p = ring.Points[j];
                    if ((double.IsNaN(p.Z) == false) && (double.IsNaN(p.M) == false))
                        builder.AddLine(p.X, p.Y, p.Z, p.M);
                    else
                        builder.AddLine(p.X, p.Y);
                }
                builder.EndFigure();
                builder.EndGeometry();
            }

            builder.EndGeometry();

            return builder.ConstructedGeometry;

        }



        #endregion

        #region ISpatialOperator Members

        /// <summary>
        /// Each predicate passes this shape as the first argument and the other geometry as the
        /// second to the matching SpatialOperations method, and returns its answer unchanged.
        /// </summary>
        public bool Disjoint(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Disjoint(this, pGeometry);
            
            return retVal;
        }

        public bool Touches(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Touches(this, pGeometry);
            
            return retVal;
        }

        public bool Within(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Within(this, pGeometry);
            
            return retVal;
        }

        public bool Contains(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Contains(this, pGeometry);
            
            return retVal;
        }

        public bool Crosses(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Crosses(this, pGeometry);
            
            return retVal;
        }

        public bool Overlaps(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Overlaps(this, pGeometry);
            
            return retVal;
        }

        public bool Intersects(IGeometry pGeometry)
        {
            bool retVal = SpatialOperations.Intersects(this, pGeometry);
            
            return retVal;
        }


        #endregion
    }
}
