using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using DordeZa.Data;

using Microsoft.SqlServer.Types;
using DordeZa.Data.GeoDataTypes;

namespace DordeZa.Data.GeoDataTypes
{
    /// <summary>
    /// A MultiPoint feature is an ordered set of Point values
    /// It inherits from IGeometry and ISpatialOperator
    /// Points in a MultiPoint feature can have m and z values but the MultiPoint only has one HasM and one HasZ value, for
    /// all of the points it contains.
    /// </summary>
	[Serializable]
    [XmlRoot(ElementName="MultiPoint")]
    public sealed partial class MultiPoint :ICloneable, ISpatialOperator, IGeometry
    {
        private bool m_hasM = false;
        private bool m_hasZ = false;
        private bool m_hasIDs = false;
        private Proxies.SpatialReference m_sr;
        private ArrayList m_pPointCollection;

        /// <summary>
        /// Constructs and returns a MultiPoint object
        /// </summary>
        /// <param name="pStr">Object in string form</param>
        public MultiPoint(String pStr)
        {
            // x holds the last X value read so the Y text that follows can be paired with it. A
            // point is added only when a Y value arrives.
            double x = new double();
            m_hasM = false;
            m_hasZ = false;
            m_hasIDs = false;

            XmlTextReader pXMLReader= null;
            String strElementName = null;

            m_pPointCollection = new ArrayList();

            TextReader strReader = new StringReader(pStr);

            pXMLReader = new XmlTextReader(strReader);

            while (pXMLReader.Read())
            { 
                switch (pXMLReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Remembers the latest element name so the text node after it can be
                        // matched to X or Y. The match ignores case.
                        strElementName = pXMLReader.Name;
                        break;
                    case XmlNodeType.Text:
                        if (String.Compare(strElementName, "X", true) == 0)
                        {
                            // Numbers are read in the invariant culture, as Point.ToString writes
                            // them.
                            x = double.Parse(pXMLReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (String.Compare(strElementName, "Y", true) == 0)
                        {
                            // Example: <X>1.5</X><Y>2</Y> adds Point(1.5, 2). An X with no Y after
                            // it adds nothing.
                            double y = double.Parse(pXMLReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                            Point pPt = new Point(x,y);
                            AddPoint(pPt);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Constructs and returns a MultiPoint object
        /// </summary>
        /// <param name="initialSize">Initial number of Points the MultiPoint can hold.</param>
        public MultiPoint(int initialSize)
        {
            // initialSize only reserves room, so Count is still 0. A negative value makes
            // ArrayList throw.
            m_pPointCollection = new ArrayList(initialSize);
        }

        /// <summary>
        /// Constructs and returns a MultiPoint object
        /// </summary>
        /// <param name="pCollection">ICollection from which to construct the object.</param>
        public MultiPoint(ICollection pCollection)
        {
            // The items are copied by reference into a new list. Later changes to the source
            // collection do not reach this one.
            m_pPointCollection = new ArrayList(pCollection);
        }

        /// <summary>
        /// Constructs and returns a MultiPoint object
        /// </summary>
        public MultiPoint()
        {
            m_pPointCollection = new ArrayList();
        }

        /// <summary>
        /// Returns Multipoint in string form
        /// </summary>
        public override sealed string ToString()
        {
            StringBuilder pSB = null;
            StringWriter pStrWriter = null;
            XmlTextWriter pXMLWriter = null;
            Point[] pPtArray=null;
            
            pSB = new StringBuilder();
            pStrWriter = new StringWriter(pSB);
            pXMLWriter = new XmlTextWriter(pStrWriter);
            
            // Each point's ToString output is written raw inside the MultiPoint element, so it is
            // not escaped or checked by the writer.
            pXMLWriter.WriteStartElement("MultiPoint");
            pPtArray = Points;

            for (int i = 0; i < pPtArray.Length; i++)
            {
                pXMLWriter.WriteRaw(pPtArray[i].ToString());
            }
            
            pXMLWriter.WriteEndElement();

            string strXML = pSB.ToString();

            return strXML;
        }

        /// <value>Gets or sets the initial size of the MultiPoint</value>
		public int Capacity
        {
            get { return m_pPointCollection.Capacity; }
            // Setting a Capacity below Count makes ArrayList throw ArgumentOutOfRangeException.
            set {m_pPointCollection.Capacity = value; }
        }

        /// <value>Gets or Sets the array of Points contained by the MultiPoint</value>
        [XmlArray ("Points")]
        [XmlArrayItem("Point")]
        public Point[] Points
        {
            // Each read builds a new array. Changing the returned array does not change the
            // MultiPoint.
            get { return ToArray(); }
            // Setting appends to the existing points instead of replacing them.
            set { AddPoints(value); }
        }

        /// <value>Gets the number of Points in the collection</value>
        public int Count
        {
            get { return m_pPointCollection.Count; }
        }

        /// <value>Indexer</value>
        [System.Runtime.CompilerServices.IndexerName("Point")]
		public Point this[int index] { set { m_pPointCollection[index] = value; } }

        /// <value>Indicates if Points in the IGeometry have m values</value>
        public bool HasM
        {
            get { return m_hasM; }
            set { m_hasM=value; }
        }
        
        /// <value>Indicates if Points in the IGeometry have z values</value>
        public bool HasZ
        {
            get { return m_hasZ; }
            set { m_hasZ=value; }
        }
        
        /// <value>Indicates if Points in the IGeometry have id values</value>
        public bool HasIDs
        {
            get { return m_hasIDs; }
            set { m_hasIDs=value; }
        }
        
        /// <value>Gets or Sets the SpatialReference of the MultiPoint</value>
        public Proxies.SpatialReference SpatialRef
        {
            get { return m_sr; }
            set { m_sr=value; }
        }

        /// <summary>
        /// Returns the points that define the bounding rectangle of the IGeometry object
        /// </summary>
        public unsafe void GetExtent(double* pXMin, double* pYMin, double* pXMax, double* pYMax)
        {
            Point[] pPtArray = ToArray();

            Envelope pEnvelope = Envelope.Empty;
            // The extent is the envelope inflated over every point in the collection.
            pEnvelope.Inflate(pPtArray);

            pEnvelope.GetExtent(pXMin, pYMin, pXMax, pYMax);
        }

        /// <summary>
        /// Returns the minimum and maximum m value of all the points in the MultiPoint
        /// </summary>
        public unsafe void GetMExtent(double* pMin, double* pMax)
        {
            int i = 0;
            double tempM, maxM, minM;
            Point[] points = null;

            // Both pointers are checked before anything is written, so a null pointer throws with
            // no output changed.
            if (pMin == null || pMax == null)
            {
                throw new Exception("Invalid args");
            }

            (*pMax) = double.NaN;
            (*pMin) = double.NaN;

            // NaN until a point with a value is found, so an empty range stays NaN.
            minM = double.NaN;
            maxM = double.NaN;

            points = ToArray();

            for (i = 0; i < points.Length; i++)
            {
                tempM = points[i].M;

                if (double.IsNaN(tempM)) continue;

                if (double.IsNaN(minM) || tempM < minM) minM = tempM;
                if (double.IsNaN(maxM) || tempM > maxM) maxM = tempM;
            }

            (*pMin) = minM;
            (*pMax) = maxM;
        }

        /// <summary>
        /// Gets the minimum and maximum z values of the geometry
        /// </summary>
        public unsafe void GetZExtent(double* pMin, double* pMax)
        {
            int i = 0;
            double tempZ,minZ,maxZ;
            Point[] points = null;

            if (pMin == null || pMax == null)
            {
                throw new Exception("Invalid args");
            }

            (*pMax) = double.NaN;
            (*pMin) = double.NaN;

            // NaN until a point with a value is found, so an empty range stays NaN.
            minZ = double.NaN;
            maxZ = double.NaN;

            points = ToArray();

            for (i = 0; i < points.Length; i++)
            {
                tempZ = points[i].Z;

                if (double.IsNaN(tempZ)) continue;

                if (double.IsNaN(minZ) || tempZ < minZ) minZ = tempZ;
                if (double.IsNaN(maxZ) || tempZ > maxZ) maxZ = tempZ;
            }

            (*pMin) = minZ;
            (*pMax) = maxZ;
        }

        /// <value>Gets the geometry type for this geometry.</value>
        public GeometryType GeometryType
        {
            get { return GeometryType.GeometryTypeMultiPoint; }
        }

        /// <summary>
        /// Adds a point to the MultiPoint
        /// </summary>
        /// <param name="pt">Point to be added</param>
        /// <returns>Zero based index of the Point</returns>
        public int AddPoint(Point pt)
        {
            // ArrayList.Add returns the position of the new point, which equals the Count before
            // the call.
            return m_pPointCollection.Add(pt);
        }

        /// <summary>
        /// Adds Points to the multipoint
        /// </summary>
        /// <param name="pCollection">Collection of Point objects to be added to the MultiPoint</param>
        public void AddPoints(ICollection pCollection)
        {
            // AddRange throws on a null collection. Items are not checked to be Points.
            m_pPointCollection.AddRange(pCollection);
        }
        
        /// <summary>
        /// Removes all the points from the MultiPoint
        /// </summary>
        public void RemoveAll()
        {
            m_pPointCollection.Clear();
        }

        /// <summary>
        /// Returns a copy of the MultiPoint's point collection
        /// </summary>
        public object Clone()
        {
            // The result is an ArrayList holding the same Point references, not a MultiPoint.
            object pObj = m_pPointCollection.Clone();
            return pObj;
        }

        /// <summary>
        /// Determines whether a specified IGeometry is contained by passed IGeometry
        /// </summary>
        public bool Contains(IGeometry pGeometry)
        {
            return SpatialOperations.Contains(this,pGeometry);
        }

        /// <summary>
        /// Copies the Points of the MultiPoint to a new array, in collection order.
        /// </summary>
        public Point[] ToArray()
        {
            return (Point[])m_pPointCollection.ToArray(typeof(Point));
        }

        /// <summary>
        /// Determines whether a Point exists in MultiPoint
        /// </summary>
        /// <param name="pt">The target Point</param>
        /// <returns>True if pt exists, False if pt does not exist</returns>
        public bool Contains(Point pt)
        {
            // The match uses Point's Equals.
            return m_pPointCollection.Contains(pt);
        }

        /// <summary>
        /// Copies Points to a new array.
        /// </summary>
        /// <param name="index">Index of first Point to be copied</param>
        /// <param name="points">Destination array</param>
        /// <param name="arrayIndex">Index of where first point is to be placed in the destination array</param>
        /// <param name="count">Count of Points to be copied</param>
        public void CopyTo(int index, Point[] points, int arrayIndex, int count)
        {
            // ArrayList.CopyTo throws if the source range or the destination space does not fit.
            m_pPointCollection.CopyTo(index, points, arrayIndex, count);
        }

        /// <summary>
        /// Copies all the Points in the MultiPoint to an array
        /// </summary>
        /// <param name="points">Destination array</param>
        /// <param name="arrayIndex">Index of where first Point is to be placed in the destination array</param>
        public void CopyTo(Point[] points, int arrayIndex)
        {
            m_pPointCollection.CopyTo(points, arrayIndex);
        }

        /// <summary>
        /// Copies all the Points in the MultiPoint to an array
        /// </summary>
        /// <param name="points">Destination array</param>
        public void CopyTo(Point[] points)
        {
            m_pPointCollection.CopyTo(points);
        }

        public IEnumerator GetEnumerator(int index, int count)
        {
            // The enumerator covers only the given range. Changing the collection while
            // enumerating invalidates it.
            IEnumerator pEnum = m_pPointCollection.GetEnumerator(index,count);
            return pEnum;
        }

        public IEnumerator GetEnumerator()
        {
            IEnumerator pEnum = m_pPointCollection.GetEnumerator();
            return pEnum;
        }

        public static bool Equals(object pObj1, object pObj2)
        {
            return Object.Equals(pObj1, pObj2);
        }

        public override sealed bool Equals(Object pObj)
        {
            // Equal when the other MultiPoint holds equal points in the same order.
            MultiPoint pOther = pObj as MultiPoint;
            return pOther != null && System.Linq.Enumerable.SequenceEqual(ToArray(), pOther.ToArray());
        }

        public override sealed int GetHashCode()
        {
            // Built from the points' text, so equal MultiPoints share it.
            return ToString().GetHashCode();
        }

        public ArrayList GetPoints(int index, int count)
        {
            // GetRange returns a view over the same list, so a change through either one shows in
            // the other.
            return m_pPointCollection.GetRange(index,count);
        }

        public int FindPoint(Point pt, int startIndex, int count)
        {
            return m_pPointCollection.IndexOf(pt, startIndex, count);
        }

        public int FindPoint(Point pt, int startIndex)
        {
            return m_pPointCollection.IndexOf(pt, startIndex);
        }

        public int FindPoint(Point pt)
        {
            return m_pPointCollection.IndexOf(pt);
        }

        public void InsertPoint(int index, Point pt)
        {
            m_pPointCollection.Insert(index, pt);
        }

        public void InsertPoints(int index, ICollection c)
        {
            m_pPointCollection.InsertRange(index, c);
        }

        public int FindLastPoint(Point pt, int startIndex, int count)
        {
            return m_pPointCollection.LastIndexOf(pt, startIndex, count);
        }

        public int FindLastPoint(Point pt, int startIndex)
        {
            return m_pPointCollection.LastIndexOf(pt, startIndex);
        }

        public int FindLastPoint(Point pt)
        {
            return m_pPointCollection.LastIndexOf(pt);
        }

        public void Remove(Point pt)
        {
            m_pPointCollection.Remove(pt);
        }

        public void RemoveAt(int index)
        {
            m_pPointCollection.RemoveAt(index);
        }

        public void RemovePoints(int index, int count)
        {
            m_pPointCollection.RemoveRange(index, count);
        }

        public void SetPoints(int index, ICollection c)
        {
            // SetRange overwrites existing points starting at index and never grows the list. A
            // range past the end throws.
            m_pPointCollection.SetRange(index, c);
        }

        /// <summary>
        /// Creates a SqlGeometry object from the geometry object
        /// </summary>
        public SqlGeometry ToSqlGeometry()
        {
            SqlGeometryBuilder sgb = null;
            sgb = new SqlGeometryBuilder();
            // SpatialRef must be set, because its WKID becomes the SRID of the built geometry.
            sgb.SetSrid(SpatialRef.WKID);
            sgb.BeginGeometry(OpenGisGeometryType.MultiPoint);

            // Points builds a fresh array on every access, both in the loop test and in the body.
            for (int i = 0; i < Points.Length; i++)
            {
                Point p = this.Points[i];
                sgb.BeginGeometry(OpenGisGeometryType.Point);

                // Z and M are written only when both are present. A point missing either one is
                // written as plain X,Y.
                if (!(Double.IsNaN(p.Z)) && !(Double.IsNaN(p.M)))
                {
                    Double? z = p.Z;
                    Double? m = p.M;

                    sgb.BeginFigure(p.X, p.Y, z, m);
                }
                else
                {
                    sgb.BeginFigure(p.X, p.Y);
                }

                sgb.EndFigure();
                sgb.EndGeometry();
            }

            sgb.EndGeometry();

            // The constructed geometry is read only after the outer EndGeometry closes the
            // MultiPoint.
            SqlGeometry sg = sgb.ConstructedGeometry;

            return sg;
        }

        /// <summary>
        /// Creates a SqlGeography object from the geometry
        /// </summary>
        public SqlGeography ToSqlGeography()
        {
            SqlGeographyBuilder sgb = null;
            sgb = new SqlGeographyBuilder();

            // The geography takes the same SRID as the geometry form, so it must be one the
            // database accepts for geography.
            sgb.SetSrid(SpatialRef.WKID);

            sgb.BeginGeography(OpenGisGeographyType.MultiPoint);

            for (int i = 0; i < Points.Length; i++)
            {
                Point p = this.Points[i];
                sgb.BeginGeography(OpenGisGeographyType.Point);

                if (!(Double.IsNaN(p.Z)) && !(Double.IsNaN(p.M)))
                {
                    Double? z = p.Z;
                    Double? m = p.M;

                    // We use y then x because geography figures take latitude before longitude, not a standard xy coordinate system
                    sgb.BeginFigure(p.Y, p.X, z, m);
                }
                else
                {
                    // We use y then x because geography figures take latitude before longitude, not a standard xy coordinate system
                    sgb.BeginFigure(p.Y, p.X);
                }

                sgb.EndFigure();
                sgb.EndGeography();
            }

            sgb.EndGeography();

            SqlGeography sg = sgb.ConstructedGeography;

            return sg;
        }


        #region ISpatialOperator Members and Methods

        /// <summary>
        /// Determines whether the MultiPoint is disjoined of passed IGeometry.
        /// </summary>
        /// <param name="pGeometry">IGeometry to be evaluated</param>
        /// <returns>True is MultiPoint is disjoined of passed IGeometry, False if MultiPoint is not disjoined.</returns>
        public bool Disjoint(IGeometry pGeometry)
        {
            // Each relation test passes this MultiPoint to SpatialOperations as the first operand
            // and the argument as the second.
            return SpatialOperations.Disjoint(this, pGeometry);
        }

        /// <summary>
        /// Determines whether the MultiPoint touches a passed IGeometry.
        /// </summary>
        /// <param name="pGeometry">IGeometry to be evaluated</param>
        /// <returns>True is MultiPoint touches passed IGeometry, False if MultiPoint does not touch.</returns>
        public bool Touches(IGeometry pGeometry)
        {
            return SpatialOperations.Touches(this, pGeometry);
        }

        /// <summary>
        /// Determines whether the MultiPoint is within passed IGeometry.
        /// </summary>
        /// <param name="pGeometry">IGeometry to be evaluated</param>
        /// <returns>True is MultiPoint within passed IGeometry, False if MultiPoint is not within IGeometry.</returns>
        public bool Within(IGeometry pGeometry)
        {
            return SpatialOperations.Within(this, pGeometry);
        }

        /// <summary>
        /// Determines whether the MultiPoint crosses passed IGeometry.
        /// </summary>
        /// <param name="pGeometry">IGeometry to be evaluated</param>
        /// <returns>True is MultiPoint crosses passed IGeometry, False if MultiPoint does not cross IGeometry.</returns>
        public bool Crosses(IGeometry pGeometry)
        {
            return SpatialOperations.Crosses(this, pGeometry);
        }

        /// <summary>
        /// Determines whether the MultiPoint overlaps passed IGeometry.
        /// </summary>
        /// <param name="pGeometry">IGeometry to be evaluated</param>
        /// <returns>True is MultiPoint overlaps passed IGeometry, False if MultiPoint does not overlaps IGeometry.</returns>
        public bool Overlaps(IGeometry pGeometry)
        {
            return SpatialOperations.Overlaps(this, pGeometry);
        }

        /// <summary>
        /// Determines whether the MultiPoint intersects passed IGeometry.
        /// </summary>
        /// <param name="pGeometry">IGeometry to be evaluated</param>
        /// <returns>True is MultiPoint intersects passed IGeometry, False if MultiPoint does not intersects IGeometry.</returns>
        public bool Intersects(IGeometry pGeometry)
        {
            return SpatialOperations.Intersects(this, pGeometry);
        }

        #endregion
    }
}
