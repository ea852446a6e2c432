/*
 * Models a multi-part line as a list of Path objects with one spatial reference and three flags
 * for Z, M and IDs. Text goes both ways: the string constructor reads the XML that ToString
 * writes, and the element order ToString uses is what lets it be read back. Points flattens all
 * paths in order, and the extent methods and equality build on it. ToSqlGeography and
 * ToSqlGeometry feed the same paths to the SQL Server spatial builders, and the spatial predicates
 * pass the polyline to SpatialOperations.
 */
using System;
using Microsoft.SqlServer.Types;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Proxies;

namespace DordeZa.Data.GeoDataTypes
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName="Polyline")]
    public sealed class Polyline: MarshalByRefObject, IGeometry, ICloneable, ISpatialOperator
    {
        /// <summary>
        /// Left null by the parameterless and array constructors. The string constructor sets it
        /// when the text has a SpatialReference element, and ToSqlGeography and ToSqlGeometry read
        /// its WKID, so it must be set before either is called.
        /// </summary>
        private SpatialReference m_sr;
        private List<Path> m_pPaths;

        /// <summary>
        /// Parses the XML written by ToString. A point is added when its Z text, written last, is
        /// read, so X, Y and M must come before Z.
        /// </summary>
        public Polyline(string pStr)
        {
            XmlTextReader pTextReader = null;
            string pElementName = null;
            TextReader src = null;
            Path path = null;
            // X, Y and M keep their last values between points, so a point with an element missing
            // takes that value from the previous point.
            double z = 0, m = 0;
            src = new StringReader(pStr);
            pTextReader = new XmlTextReader(src);
            double x = 0, y = 0;
            m_hasZ = false;
            m_hasM = false;
            m_hasIDs = false;
            m_pPaths = new List<Path>();

            while (pTextReader.Read())
            {
                switch (pTextReader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        { 
                            // The name of the last opened element is kept, so each Text node is
                            // attributed to the element most recently started.
                            pElementName = pTextReader.Name;
                            // Each Path element starts a new path, added to the polyline at once.
                            if (string.Compare(pElementName, "Path", true) == 0)
                            {
                                path = new Path();
                                this.Add(path);
                            }
                            continue;
                        }
                    case System.Xml.XmlNodeType.Text:
                        {
                            if(string.Compare(pElementName,"SpatialReference",true)==0)
                            {
                                // Every SpatialReference text becomes a
                                // GeographicCoordinateSystem, whatever the WKT describes.
                                m_sr = new GeographicCoordinateSystem();
                                m_sr.WKT = pTextReader.Value;
                            }
                            else if (string.Compare(pElementName,"X",true)==0)
                                x = double.Parse(pTextReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                            else if (string.Compare(pElementName, "Y", true) == 0)
                                y = double.Parse(pTextReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                            else if (string.Compare(pElementName, "M", true) == 0)
                                m = double.Parse(pTextReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                            else if (string.Compare(pElementName, "Z", true) == 0)
                            {
                                z = double.Parse(pTextReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                                Point p;
                                p = new Point(x, y, m, z);
                                // Each point gets the spatial reference read so far; ToString
                                // writes SpatialReference before any Path, so text it produced
                                // gives every point that reference.
                                p.SpatialRef = m_sr;
                                // The point goes into the most recent Path element, so Z text must
                                // appear inside a Path.
                                path.Add(p);
                            }
                            continue;
                        }
                    default:
                        continue;
                }
            }
        }

            
        /// <summary>
        /// The given Path objects are stored themselves, not cloned, so later changes to them show
        /// in this polyline.
        /// </summary>
        public Polyline(Path[] pPaths)
        {
            m_hasZ = false;
            m_hasM = false;
            m_hasIDs = false;
            m_pPaths = new List<Path>();
            int i;
            for (i = 0; i < pPaths.Length; i++)
                this.Add(pPaths[i]);
        }



        /// <summary>
        /// These flags are set only through HasZ, HasM and HasIDs and copied by Clone; nothing in
        /// this class works them out from the points.
        /// </summary>
        private bool m_hasZ = false;
        private bool m_hasM = false;
        private bool m_hasIDs = false;

        public Polyline()
        {
            m_pPaths = new List<Path>();
        }

        /// <summary>
        /// Writes a GeoDataPolyline element: a SpatialReference element, then one Path element per
        /// path. The spatial reference's WKT (nothing when m_sr is not set) and the points' text are
        /// written raw, without escaping, so they must already be valid XML.
        /// </summary>
        public sealed override string ToString()
        {
            XmlTextWriter pTextWriter = null;
            int i, j;
            PointCollection pCollection = null;
            StringBuilder sb = null;
            StringWriter stringWriter=null;


            sb= new StringBuilder();
            stringWriter = new StringWriter(sb);

            pTextWriter = new XmlTextWriter(stringWriter);
            pTextWriter.WriteStartElement("GeoDataPolyline");
            // SpatialReference comes first so that the string constructor has it before reading
            // any point.
            pTextWriter.WriteStartElement("SpatialReference");
            pTextWriter.WriteRaw(this.m_sr?.WKT);
            pTextWriter.WriteEndElement();
            for (i = 0; i < this.m_pPaths.Count; i++)
            {
                // start the <Path>
                pTextWriter.WriteStartElement("Path");
                pCollection = this.m_pPaths[i].Points;
                for (j = 0; j < pCollection.Count; j++)
                {
                    Point pt;
                    pt = pCollection[j];
                    // Each point writes its own elements; for the text to read back, a point must
                    // write X, Y and M before Z.
                    pTextWriter.WriteRaw(pt.ToString());
                }
                // end the </Path>
                pTextWriter.WriteEndElement();
            }
            // end the </GeoDataPolyline>
            pTextWriter.WriteEndElement();
            return sb.ToString();
        }

        public void Add(Path path)
        {
            // The path is stored by reference without checks, so the caller and this polyline
            // share it.
            this.m_pPaths.Add(path);
        }

        public Path[] Paths {
            get
            {
                // Each get returns a new array; replacing an element of it does not change the
                // polyline, but the Path objects in it are shared.
                return this.m_pPaths.ToArray();
            }
            set
            {
                // The setter drops every existing path and stores the given ones in order.
                this.m_pPaths = new List<Path>();
                int i;
                for (i = 0; i < value.Length; i++)
                    this.Add(value[i]);
            }
        }

        /// <summary>
        /// Concatenates the points of every path in path order; for example, paths of 3 and 2
        /// points give 5 points, the first path's points first.
        /// </summary>
        public Point[] Points
        {
            get {
                int i,j;
                PointCollection pCol = null;
                List<Point> pList = null;
                pList = new List<Point>();

                for(i=0;i<this.Paths.Length;i++)
                {
                    pCol = m_pPaths[i].Points;
                    for(j=0;j<pCol.Count;j++)
                    {
                        Point pt = pCol[j];
                        pList.Add(pt);
                    }
                }
                return pList.ToArray();
            }
        }

        public SpatialReference SpatialRef
        {
            get { return this.m_sr; }
            set { this.m_sr = value; }
        }

        public unsafe void GetExtent(double* pXMin, double* pYMin, double* pXMax, double* pYMax)
        {
            Envelope pEnv;
            pEnv = default(Envelope);
            pEnv.UpperLeft = Point.Empty;
            // The envelope is grown over the flattened points of all paths, then writes its bounds
            // through the four pointers.
            pEnv.Inflate(this.Points);
            pEnv.GetExtent(pXMin, pYMin, pXMax, pYMax);
        }

        /// <summary>
        /// Both pointers must be non-null. On return they hold the lowest and highest M seen, or NaN
        /// when no point has an M.
        /// </summary>
        public unsafe void GetMExtent(double* pMMin, double* pMMax)
        {
            if (pMMin == null || pMMax == null)
                throw new Exception("Invalid args");

            *pMMax = double.NaN;
            *pMMin = double.NaN;
            double low, high;
            // low and high start as NaN and take the first M seen, so M values 5 and 8 give a
            // range of 5 to 8.
            low = double.NaN;
            high = double.NaN;
            Point[] pPoints = null;

            pPoints = this.Points;
            int i;
            for(i=0;i<pPoints.Length;i++)
            {
                double M = pPoints[i].M;
                // A point whose M is NaN is skipped, so it never widens the range.
                if (double.IsNaN(M))
                    continue;
                // The IsNaN(low) test is needed because any comparison with NaN is false; without
                // it, low would stay NaN forever.
                if (M < low || double.IsNaN(low))
                    low = M;
                if (M > high || double.IsNaN(high))
                    high = M;
            }

            //Assume coordinates are behaving!
            *pMMin = low;
            *pMMax = high;

        }

        /// <summary>
        /// Works the same way as GetMExtent but uses Z.
        /// </summary>
        public unsafe void GetZExtent(double* pZMin, double* pZMax)
        {

            if (pZMin == null || pZMax == null)
                throw new Exception("Invalid args");

            *pZMax = double.NaN;
            *pZMin = double.NaN;
            double low, high;
            low = double.NaN;
            high = double.NaN;
            Point[] pPoints = null;
            pPoints = this.Points;
            int i;
            for (i = 0; i < pPoints.Length; i++)
            {
                double Z = pPoints[i].Z;
                // Z values that are NaN are skipped, as M values are in GetMExtent.
                if (double.IsNaN(Z))
                    continue;
                if (Z < low || double.IsNaN(low))
                    low = Z;
                if (Z > high || double.IsNaN(high))
                    high = Z;
            }
            //Assume coordinates are behaving!
            *pZMin = low;
            *pZMax = high;
        }

        public GeometryType GeometryType => GeometryType.GeometryTypePolyline;

        public bool HasM
        {
            get { return this.m_hasM; }
            set { this.m_hasM = value; }
        }

        public bool HasZ
        {
            get { return this.m_hasZ; }
            set { this.m_hasZ = value; }
        }

        public bool HasIDs
        {
            get { return this.m_hasIDs; }
            set { this.m_hasIDs = value; }
        }

        /// <summary>
        /// Each path is cloned; the new polyline shares the spatial reference and copies the Has
        /// flags.
        /// </summary>
        public object Clone()
        {
            int i;
            List<Path> pList = null;
            Polyline pLine;
            Path path = null;
            pList = new List<Path>();
            for(i=0;i<this.m_pPaths.Count;i++)
            {
                path = m_pPaths[i].Clone() as Path;
                pList.Add(path);
            }
            // The array constructor resets the three flags to false, so they are copied only after
            // it runs.
            pLine = new Polyline(pList.ToArray ());
            pLine.m_sr = this.m_sr;
            pLine.m_hasZ = this.m_hasZ;
            pLine.m_hasM = this.m_hasM;
            pLine.m_hasIDs = this.m_hasIDs;
            return pLine;
        }

        public static bool Equals(object obj1, object obj2)
        {
            Polyline pPoly1 = obj1 as Polyline;
            // Delegates to obj1's instance Equals; obj1 must be a non-null Polyline.
            return pPoly1.Equals(obj2);
        }

        /// <summary>
        /// Paths are compared by position, so both polylines need the same number of paths. A null
        /// argument throws.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            int i;
            // The exact runtime type is compared, which for this sealed class means obj must be a
            // Polyline.
            if (obj.GetType() != this.GetType())
                return false;
            Polyline pPoly = null;
            Path[] pOtherPaths = null;
            pPoly = obj as Polyline;
            pOtherPaths = pPoly.Paths;
            if (pOtherPaths.Length != this.m_pPaths.Count)
                return false;
            for (i = 0; i < this.m_pPaths.Count; i++)
            {
                // Path equality compares PointCollections, so path order and point order both
                // matter.
                if (this.Paths[i].Equals(pOtherPaths[i]) == false)
                    return false;
            }
            // object.Equals treats two null spatial references as equal and otherwise calls
            // SpatialReference.Equals.
            if (object.Equals(this.SpatialRef, pPoly.SpatialRef) == false)
                return false;
            return true;
        }

        /// <summary>
        /// The hash comes from the XML text.
        /// </summary>
        public sealed override int GetHashCode()
        {
            // Any change to the paths, points or spatial reference changes the text, so a polyline
            // used as a hash key must not be changed while stored.
            int hashCode = this.ToString().GetHashCode();
            return hashCode;
        }

        public SqlGeography ToSqlGeography()
        {
            SqlGeographyBuilder b = null;
            int j, i;
            Path path;
            b = new SqlGeographyBuilder();
            // The SRID comes from the spatial reference's WKID.
            b.SetSrid(this.m_sr.WKID);
            // The outer MultiLineString holds one LineString per non-empty path and is closed
            // after the loop.
            b.BeginGeography(OpenGisGeographyType.MultiLineString);
            for (j = 0; j < this.m_pPaths.Count; j++)
            {
                path = this.m_pPaths[j];
                int pointCount = path.Points.Count;
                // Paths with no points are skipped, so no empty figure is begun.
                if (pointCount == 0)
                    continue;
                b.BeginGeography(OpenGisGeographyType.LineString);
                Point firstPoint = path.Points[0];
                // Z and M are passed only when both are numbers; a point with Z but NaN M keeps
                // only latitude (Y) and longitude (X).
                if (!double.IsNaN(firstPoint.Z) && !double.IsNaN(firstPoint.M))
                    b.BeginFigure(firstPoint.Y, firstPoint.X, firstPoint.Z, firstPoint.M);
                else
                    b.BeginFigure(firstPoint.Y, firstPoint.X);
                for (i = 1; i < pointCount; i++)
                {
                    Point nextPoint = path.Points[i];
                    if(!double.IsNaN(nextPoint.Z) && !double.IsNaN(nextPoint.M))
                        b.AddLine(nextPoint.Y, nextPoint.X, nextPoint.Z, nextPoint.M);
                    else
                        b.AddLine(nextPoint.Y, nextPoint.X);
                }
                // EndFigure and EndGeography must pair with the BeginFigure and BeginGeography
                // above, or the builder rejects the calls that follow.
                b.EndFigure();
                b.EndGeography();
            }
            b.EndGeography();
            // ConstructedGeography is available only after the outer EndGeography has closed the
            // MultiLineString.
            return b.ConstructedGeography;
        }

        /// <summary>
        /// Same order of steps as ToSqlGeography, but builds planar geometry, passing X before Y.
        /// </summary>
        public SqlGeometry ToSqlGeometry()
        {
            SqlGeometryBuilder b = null;
            int j, i;
            Path path;
            b = new SqlGeometryBuilder();
            b.SetSrid(this.m_sr.WKID);
            b.BeginGeometry(OpenGisGeometryType.MultiLineString);
            for (j = 0; j < this.m_pPaths.Count; j++)
            {
                path = this.m_pPaths[j];
                int pointCount = path.Points.Count;
                if (pointCount == 0)
                    continue;
                b.BeginGeometry(OpenGisGeometryType.LineString);
                Point firstPoint = path.Points[0];
                // As in ToSqlGeography, Z and M are kept only when neither is NaN.
                if (!double.IsNaN(firstPoint.Z) && !double.IsNaN(firstPoint.M))
                    b.BeginFigure(firstPoint.X, firstPoint.Y, firstPoint.Z, firstPoint.M);
                else
                    b.BeginFigure(firstPoint.X, firstPoint.Y);
                for (i = 1; i < pointCount; i++)
                {
                    Point nextPoint = path.Points[i];
                    if (!double.IsNaN(nextPoint.Z) && !double.IsNaN(nextPoint.M))
                        b.AddLine(nextPoint.X, nextPoint.Y, nextPoint.Z, nextPoint.M);
                    else
                        b.AddLine(nextPoint.X, nextPoint.Y);
                }
                b.EndFigure();
                b.EndGeometry();
            }
            // Closing the outer MultiLineString is what makes ConstructedGeometry available.
            b.EndGeometry();
            return b.ConstructedGeometry;
        }

        /// <summary>
        /// Each spatial test hands this polyline and the argument to SpatialOperations.
        /// </summary>
        public bool Disjoint(IGeometry pGeometry)
        {
            return SpatialOperations.Disjoint(this, pGeometry);
        }
        public bool Touches(IGeometry pGeometry)
        {
            return SpatialOperations.Touches(this, pGeometry);
        }
        public bool Within(IGeometry pGeometry)
        {
            return SpatialOperations.Within(this, pGeometry);
        }
        public bool Contains(IGeometry pGeometry)
        {
            return SpatialOperations.Contains(this, pGeometry);
        }
        public bool Crosses(IGeometry pGeometry)
        {
            return SpatialOperations.Crosses(this, pGeometry);
        }
        public bool Overlaps(IGeometry pGeometry)
        {
            return SpatialOperations.Overlaps(this, pGeometry);
        }
        public bool Intersects(IGeometry pGeometry)
        {
            return SpatialOperations.Intersects(this, pGeometry);
        }
    }
}
