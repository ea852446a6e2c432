using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using DordeZa.Data;
using System.Xml.Schema;
using System.Xml.Resolvers;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.Types;

namespace DordeZa.Data.GeoDataTypes
{
    /// <summary>
    /// The aim of this structure is to provides an Envelope that represents a geometry with an i.e. area by increasing directly in a (x,y) point attribute. This Envelope is useful when the geometry is declared in a certain datum that represents the round shape of earth.
    /// </summary>    
    /// <filterpriority>1</filterpriority>
    [Serializable]
    public partial struct Envelope : IGeometry, ISpatialOperator
    {
        /// <summary>
        /// Represents an empty Envelope using Point.Empty and 0 for width and height;
        /// </summary>
        public static Envelope Empty;
        /// <summary>
        /// m_location is the upper-left corner, meaning XMin and YMax. Width extends right from it
        /// and height extends down.
        /// </summary>
        private Point m_location;
        private SizeF m_size;
        private Double m_width;
        private Double m_height;
        private Proxies.SpatialReference m_sr;
        /// <summary>Represents and empty Envelope.</summary>
        static Envelope()
        {
            // Empty takes its emptiness from Point.Empty. Width and height are 0 and the spatial
            // reference is null.
            Envelope.Empty = default(Envelope);
            Envelope.Empty.m_location = Point.Empty;
        }
        /// <summary>Initializes a new instance of the Envelope structure from its upper-left corner and size.</summary>
        /// <param name="x">The x-coordinate of the upper-left corner, the left edge.</param>
        /// <param name="y">The y-coordinate of the upper-left corner, the top edge.</param>
        /// <param name="width">The width, extending right from x.</param>
        /// <param name="height">The height, extending down from y.</param>
        public Envelope(double x, double y, double width, double height)
            : this()
        {
            this.m_location = new Point(x, y);
            this.m_width = width;
            this.m_height = height;
            this.m_size = new SizeF((float)width, (float)height);
        }
        /// <summary>Enlarges this Envelope so that it covers every point given.</summary>
        /// <param name="pPoints">The points to cover. Empty points are skipped.</param>
        /// <remarks>An empty Envelope starts at the first non-empty point, so covering points
        /// (1, 2) and (4, 0) gives Left 1, Top 2, Width 3 and Height 2.</remarks>
        public void Inflate(Point[] pPoints)
        {
            int i;
            Point pt;
            for (i = 0; i < pPoints.Length; i++)
            {
                pt = pPoints[i];
                if (pt.IsEmpty)
                {
                    continue;
                }
                if (this.IsEmpty)
                {
                    this.m_location = new Point(pt.X, pt.Y);
                    this.m_width = 0;
                    this.m_height = 0;
                    continue;
                }
                // Moving the left or top edge keeps the right or bottom edge where it was.
                if (pt.X < this.Left)
                {
                    this.m_width += this.Left - pt.X;
                    this.m_location.X = pt.X;
                }
                if (pt.X > this.Right)
                {
                    this.m_width = pt.X - this.Left;
                }
                if (pt.Y > this.Top)
                {
                    this.m_height += pt.Y - this.Top;
                    this.m_location.Y = pt.Y;
                }
                if (pt.Y < this.Bottom)
                {
                    this.m_height = this.Top - pt.Y;
                }
            }
            this.m_size = new SizeF((float)this.m_width, (float)this.m_height);
        }
        /// <summary>Gets the y-coordinate of the lower-left corner of the Envelope structure.</summary>
        /// <returns>The y-coordinate of the lower-left corner of the Envelope structure.</returns>
        /// <filterpriority>1</filterpriority>
        public double Bottom
        {
            get
            {
                // Height is measured downward from the top. With a top of 10 and a height of 4,
                // Bottom is 6.
                return (this.m_location.Y - this.m_height);
            }
        }
        /// <summary>Gets or sets the height of this Envelope structure.</summary>
        /// <returns>The height of this Envelope structure.</returns>
        /// <filterpriority>1</filterpriority>
        [XmlIgnore()]
        public double Height
        {
            get
            {

                return this.m_height;
            }
            set
            {
                this.m_height = value;
            }
        }
        /// <summary>Gets a value that indicates whether this Envelope structure is the Empty structure.</summary>
        /// <returns>True if this Envelope structure is a true Empty structure; otherwise, false.</returns>
        /// <filterpriority>2</filterpriority>
        public bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Emptiness depends only on the corner. Zero or negative width and height do not
                // make an envelope empty.
                return this.m_location.IsEmpty;
            }
        }
        /// <summary>Gets the x-coordinate of the upper-left corner of this Envelope structure.</summary>
        /// <returns>The x-coordinate of the upper-left corner of this Envelope structure.</returns>
        /// <filterpriority>1</filterpriority>
        public double Left
        {
            get
            {
                return this.m_location.X;
            }
        }
        /// <summary>Gets or sets the upper-left corner of the Envelope structure.</summary>
        /// <returns>Point structure that represents the upper-left corner of this Envelope structure.</returns>
        /// <filterpriority>1</filterpriority>
        public Point UpperLeft
        {
            get
            {
                return this.m_location;
            }
            set
            {
                this.m_location = value;
            }
        }
        /// <summary>Gets the x-coordinate of the lower-right corner of this Envelope structure.</summary>
        /// <returns>The x-coordinate of the lower-right corner of this Envelope structure.</returns>
        /// <filterpriority>1</filterpriority>
        public double Right
        {
            get
            {
                return this.m_location.X + this.m_width;
            }
        }
        /// <summary>Gets the y-coordinate of the upper-left corner of the Envelope structure.</summary>
        /// <returns>The y-coordinate of the upper-left corner of the Envelope structure.</returns>
        /// <filterpriority>1</filterpriority>
        public double Top
        {
            get
            {
                return this.m_location.Y;
            }
        }
        /// <summary>Gets or sets the width of the Envelope structure.</summary>
        /// <returns>The width of this Envelope structure in units.</returns>
        /// <filterpriority>1</filterpriority>
        [XmlIgnore()]
        public double Width
        {
            get
            {

                return this.m_width;
            }
            set
            {
                this.m_width = value;
            }
        }
        /// <summary>Gets or sets the x-coordinate of the left edge of the Envelope structure.</summary>
        /// <returns>The x-coordinate, in units.</returns>
        /// <filterpriority>1</filterpriority>
        [XmlIgnore()]
        public double XMin
        {
            get
            {
                return this.m_location.X;
            }
            set
            {
                // The right edge stays put, so the width takes up the move of the left edge.
                this.m_width = this.XMax - value;
                this.m_location.X = value;
            }
        }
        /// <summary>Gets or sets the y-coordinate of the top edge of the Envelope structure.</summary>
        /// <returns>The y-coordinate, in units.</returns>
        /// <filterpriority>1</filterpriority>
        [XmlIgnore()]
        public double YMax
        {
            get
            {

                return this.m_location.Y;
            }
            set
            {
                // The bottom edge stays put, so the height takes up the move of the top edge.
                this.m_height = value - this.YMin;
                this.m_location.Y = value;
            }
        }
        /// <summary>Gets or sets the x-coordinate of the right edge of the Envelope structure.</summary>
        /// <returns>The x-coordinate of the right edge of the Envelope structure, in units.</returns>
        /// <filterpriority>1</filterpriority>
        public double XMax
        {
            get
            {

                return this.m_location.X + this.m_width;
            }
            set
            {
                // Only the width changes, and the left edge stays put. With XMin 2, setting XMax
                // to 7 gives a width of 5, and a value below XMin gives a negative width.
                this.m_width = value - this.XMin;
            }
        }
        /// <summary>Gets or sets the y-coordinate of the bottom edge of the Envelope structure.</summary>
        /// <returns>The y-coordinate, in units.</returns>
        /// <filterpriority>1</filterpriority>
        public double YMin
        {
            get
            {
                return (this.m_location.Y - this.m_height);
            }
            set
            {
                // Only the height changes, and the top edge stays put. A value above the top
                // gives a negative height.
                this.m_height = (this.m_location.Y - value);
            }
        }
        /// <summary>Gets or sets the SpatialReference for the current Envelope.</summary>
        /// <returns>A SpatialReference object.</returns>
        /// <filterpriority>1</filterpriority>
        public Proxies.SpatialReference SpatialRef
        {
            get
            {
                return this.m_sr;
            }
            set
            {
                this.m_sr = value;
            }
        }
        /// <summary>
        /// Extracts the minimum and maximum value from the geometry Envelope into the variable arguments
        /// </summary>
        /// <param name="pXMin">The min x extent value of the current geometry</param>
        /// <param name="pYMin">The min y extent value of the current geometry</param>
        /// <param name="pXMax">The max x extent value of the current geometry</param>
        /// <param name="pYMax">The max y extent value of the current geometry</param>
        public unsafe void GetExtent(double* pXMin, double* pYMin, double* pXMax, double* pYMax)
        {
            // Null pointers are skipped, so a caller can ask for only some of the four values.
            if (pXMin != null)
            {
                *pXMin = Left;
            }

            if (pYMin != null)
            {
                *pYMin = Bottom;
            }

            if (pXMax != null)
            {
                *pXMax = Right;
            }

            if (pYMax != null)
            {
                *pYMax = Top;
            }
        }
        /// <summary>
        /// Extracts the min and max 'm' values from the geometry  into the variable arguments
        /// </summary>
        /// <param name="pMin">The min m extent value of the current geometry</param>
        /// <param name="pMax">The max m extent value of the current geometry</param>
        public unsafe void GetMExtent(double* pMin, double* pMax)
        {
            *pMax = m_location.M;
            *pMin = *pMax;
        }
        /// <summary>
        /// Extracts the min and max 'z' values from the geometry  into the variable arguments
        /// </summary>
        /// <param name="pMin">The min z extent value of the current geometry</param>
        /// <param name="pMax">The max z extent value of the current geometry</param>
        public unsafe void GetZExtent(double* pMin, double* pMax)
        {
            *pMax = m_location.Z;
            *pMin = *pMax;
        }
        /// <summary>
        /// Gets the GeometryType Enumeration.
        /// </summary>
        public GeometryType GeometryType
        {
            get
            {
                return GeometryType.GeometryTypeEnvelope;
            }
        }
        /// <summary>
        /// Indicates if the current geometry and the one passed as argument are disjoint.
        /// </summary>
        /// <param name="pGeometry">The geometry testing for the disjoint condition.</param>
        /// <returns>A boolean indicating if the two geometries are disjoint or not.</returns>
        /// <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Disjoint(IGeometry pGeometry)
        {

            // As in Point, passing this boxes a copy of this envelope for SpatialOperations.
            return SpatialOperations.Disjoint(this, pGeometry);
        }
        /// <summary>
        /// Indicates is the current geometry and the one passed as argument touches on their boundary points.
        /// </summary>
        /// <param name="pGeometry">The other geometry to test the <b>touches</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry and the other touches on their boundary point.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Touches(IGeometry pGeometry)
        {

            return SpatialOperations.Touches(this, pGeometry);
        }
        /// <summary>
        /// Indicates if the current geometry is within the geometry passed as argument.
        /// </summary>
        /// <param name="pGeometry">The geometry to test the <b>within</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry is within the geometry passed as argument.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Within(IGeometry pGeometry)
        {

            return SpatialOperations.Within(this, pGeometry);
        }
        /// <summary>
        /// Indicates if the current geometry contains the x and y passed as argument.
        /// </summary>
        /// <param name="x">The x-coordinate to test the <b>contains</b> condition.</param>
        /// <param name="y">The y-coordinate to test the <b>contains</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry contains the one passed as argument.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(double x, double y)
        {
            bool returnVal;
            // The probe point takes this envelope's spatial reference, so both SQL values get the
            // same SRID.
            GeoDataTypes.Point pGeoDataPoint = new Point(x, y);
            pGeoDataPoint.SpatialRef = this.m_sr;
            returnVal = this.Contains(pGeoDataPoint);
            return returnVal;
        }
        /// <summary>
        /// Indicates if the current geometry contains the envelope passed as argument.
        /// </summary>
        /// <param name="env">The envelope to test the <b>contains</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry contains the envelope.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Envelope env)
        {
            bool returnVal;
            Microsoft.SqlServer.Types.SqlGeometry pGeometry = null;
            Microsoft.SqlServer.Types.SqlGeometry pAGeometry = null;
            Microsoft.SqlServer.Types.SqlGeography pAGeography = null;
            Microsoft.SqlServer.Types.SqlGeography pGeography = null;
            Proxies.GeographicCoordinateSystem pGeoSystem = null;

            // The method is chosen by this envelope's reference type. A GeographicCoordinateSystem
            // uses geography STContains, any other reference geometry STContains. .Value throws if
            // the SQL result is null.
            pGeoSystem = this.m_sr as Proxies.GeographicCoordinateSystem;
            if (pGeoSystem != null)
            {
                //Use geography when the spatial reference is defined as GCS
                pAGeography = env.ToSqlGeography();
                pGeography = this.ToSqlGeography();
                returnVal = pGeography.STContains(pAGeography).Value;
            }
            else
            {
                pAGeometry = env.ToSqlGeometry();
                pGeometry = this.ToSqlGeometry();
                returnVal = pGeometry.STContains(pAGeometry).Value;
            }
            return returnVal;
        }
        /// <summary>
        /// Indicates if the current geometry contains the geometry point passed as argument.
        /// </summary>
        /// <param name="pt">The geometry point to test the <b>contains</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry contains the geometry point.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Point pt)
        {
            bool returnVal;
            Microsoft.SqlServer.Types.SqlGeometry pGeometry = null;
            Microsoft.SqlServer.Types.SqlGeometry pAGeometry = null;
            Microsoft.SqlServer.Types.SqlGeography pAGeography = null;
            Microsoft.SqlServer.Types.SqlGeography pGeography = null;
            Proxies.GeographicCoordinateSystem pGeoSystem = null;

            // Same rule as Contains(Envelope): this envelope's reference picks geography or
            // geometry. The point's own reference is used for its SRID, and SQL Server returns
            // null when the two SRIDs differ.
            pGeoSystem = this.m_sr as Proxies.GeographicCoordinateSystem;
            if (pGeoSystem != null)
            {
                //Use geography when the spatial reference is defined as GCS
                pAGeography = pt.ToSqlGeography();
                pGeography = this.ToSqlGeography();
                returnVal = pGeography.STIntersects(pAGeography).Value;
            }
            else
            {
                pAGeometry = pt.ToSqlGeometry();
                pGeometry = this.ToSqlGeometry();
                returnVal = pGeometry.STContains(pAGeometry).Value;
            }
            return returnVal;
        }
        /// <summary>
        /// Indicates is the current geometry and the one passed as argument contains.
        /// </summary>
        /// <param name="pGeometry">The geometry to test the <b>contains</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry contains the one passed as argument.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(IGeometry pGeometry)
        {
            return SpatialOperations.Contains(this, pGeometry);
        }
        /// <summary>
        /// Indicates is the current geometry and the one passed as argument crosses.
        /// </summary>
        /// <param name="pGeometry">The geometry to test the <b>crosses</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry crosses the one passed as argument.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Crosses(IGeometry pGeometry)
        {
            return SpatialOperations.Crosses(this, pGeometry);
        }
        /// <summary>
        /// Indicates is the current geometry I and the geometry passed as argument overlaps.
        /// </summary>
        /// <param name="pGeometry">The geometry to test the <b>overlaps</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry and the one passed as argument overlaps.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Overlaps(IGeometry pGeometry)
        {
            return SpatialOperations.Overlaps(this, pGeometry);
        }
        /// <summary>
        ///  Indicates is the current geometry I and the geometry passed as argument intersects.
        /// </summary>
        /// <param name="pGeometry">The geometry to test the <b>intersection</b> condition.</param>
        /// <returns>A boolean indicating if the current geometry and the one passed as argument intersects.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(IGeometry pGeometry)
        {
            return SpatialOperations.Intersects(this, pGeometry);
        }
        /// <summary>
        /// The hash comes from the SQL value built from this envelope. A non-empty envelope
        /// therefore needs a spatial reference, or this throws.
        /// </summary>
        public override int GetHashCode()
        {
            int returnVal;
            Proxies.GeographicCoordinateSystem pGeoSystem = null;
            Microsoft.SqlServer.Types.SqlGeography pGeography = null;
            Microsoft.SqlServer.Types.SqlGeometry pGeometry = null;

            pGeoSystem = this.m_sr as Proxies.GeographicCoordinateSystem;
            if (pGeoSystem != null)
            {
                //Use geography when the spatial reference is defined as GCS
                pGeography = this.ToSqlGeography();
                returnVal = pGeography.GetHashCode();
            }
            else
            {
                pGeometry = this.ToSqlGeometry();
                returnVal = pGeometry.GetHashCode();
            }
            return returnVal;
        }
        /// <summary>
        /// Indicates if the two Envelopes intersects.
        ///
        /// </summary>
        /// <param name="env">The Envelope testing for the intersection condition.</param>
        /// <returns>A boolean indicating if the two Envelopes intersects or not.</returns>
        /// <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectsWith(Envelope env)
        {
            bool returnVal;
            Microsoft.SqlServer.Types.SqlGeometry pGeometry = null;
            Microsoft.SqlServer.Types.SqlGeometry pAGeometry = null;
            Microsoft.SqlServer.Types.SqlGeography pAGeography = null;
            Microsoft.SqlServer.Types.SqlGeography pGeography = null;
            Proxies.GeographicCoordinateSystem pGeoSystem = null;

            // Unlike Contains, the argument's spatial reference chooses geography or geometry
            // here. Both conversions still need a non-null reference on each envelope.
            pGeoSystem = env.m_sr as Proxies.GeographicCoordinateSystem;
            if (pGeoSystem != null)
            {
                //Use geography when the spatial reference is defined as GCS
                pAGeography = env.ToSqlGeography();
                pGeography = this.ToSqlGeography();
                returnVal = pGeography.STIntersects(pAGeography).Value;
            }
            else
            {
                pAGeometry = env.ToSqlGeometry();
                pGeometry = this.ToSqlGeometry();
                returnVal = pGeometry.STIntersects(pAGeometry).Value;
            }
            return returnVal;
        }
        /// <summary>
        /// Gets a System.String value that represents this envelope point. 
        /// </summary>
        /// <returns>A string with the location and the size of this envelope.</returns>
        /// <filterpriority>1</filterpriority>
        public override string ToString()
        {
            // Convert.ToString on the Point uses its XML ToString, so the text starts with the
            // corner's XML.
            return Convert.ToString(m_location) + "," + new SizeF((float)this.m_width, (float)this.m_height).ToString();
        }
        /// <summary>Creates and returns an enlarged copy of the specified Envelope structure.</summary>
        /// <param name="a">The Envelope structure to be copied.</param>
        /// <param name="b">The specified Envelope structure.</param>
        /// <returns>Envelope</returns>
        /// <filterpriority>2</filterpriority>
        /// <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        public static Envelope Union(Envelope a, Envelope b)
        {
            Envelope pEnvelope;
            Envelope returnVal;
            List<Point> pPointList = null;
            List<Point> pExtent = null;
            Point pPoint;
            Point pPoint2;
            Point pPoint3;
            Point pPoint4;
            
            // A degenerate b, where XMin = XMax and YMin = YMax, is added as one point instead of
            // four identical corners.
            if (b.XMin == b.XMax && b.YMin == b.YMax)
            {
                pExtent = new List<Point>();
                Point pPoint5 = new Point(b.XMin, b.YMin);
                pExtent.Add(pPoint5);
                // a is a by-value copy, so inflating it leaves the caller's envelope unchanged.
                // The result keeps a's spatial reference, and b's reference is not used.
                a.Inflate(pExtent.ToArray());
                pEnvelope = a;
                returnVal = pEnvelope;

            }
            else
            {
                pPointList = new List<Point>();
                // All four corners of b are fed in, so the result covers b however its width and
                // height signs are set.
                pPoint4 = new Point(b.XMin, b.YMin);
                pPointList.Add(pPoint4);
                pPoint3 = new Point(b.XMin, b.YMax);
                pPointList.Add(pPoint3);
                pPoint2 = new Point(b.XMax, b.YMax);
                pPointList.Add(pPoint2);
                pPoint = new Point(b.XMax, b.YMin);
                pPointList.Add(pPoint);
                Envelope pEnvelope2;
                pEnvelope2 = a;
                pEnvelope2.SpatialRef = a.SpatialRef;
                pEnvelope2.Inflate(pPointList.ToArray());
                pEnvelope = pEnvelope2;
                returnVal = pEnvelope;
            }

            return returnVal;
        }
        /// <summary>Checks for equality of two envelopes.</summary>
        /// <returns>True if equal.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(Envelope left, Envelope right)
        {
            bool returnVal;
            Microsoft.SqlServer.Types.SqlGeometry pGeometry = null;
            Microsoft.SqlServer.Types.SqlGeometry pAGeometry = null;
            Microsoft.SqlServer.Types.SqlGeography pAGeography = null;
            Microsoft.SqlServer.Types.SqlGeography pGeography = null;
            Proxies.GeographicCoordinateSystem pGeoSystem = null;

            // Empty envelopes map to SQL null, which equals nothing, so they are matched here.
            if (left.IsEmpty || right.IsEmpty)
                return left.IsEmpty && right.IsEmpty;
            // The left operand's spatial reference chooses geography or geometry for both sides.
            pGeoSystem = left.m_sr as Proxies.GeographicCoordinateSystem;
            if (pGeoSystem != null)
            {
                //Use geography when the spatial reference is defined as GCS
                pAGeography = left.ToSqlGeography();
                pGeography = right.ToSqlGeography();
                // IsTrue yields false rather than throwing when STEquals returns SQL null.
                returnVal = pAGeography.STEquals(pGeography).IsTrue;
            }
            else
            {
                pAGeometry = left.ToSqlGeometry();
                pGeometry = right.ToSqlGeometry();
                returnVal = pAGeometry.STEquals(pGeometry).IsTrue;
            }

            return returnVal;
        }
        /// <summary>Checks for inequality of two envelopes.</summary>
        /// <returns>True if not equal.</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(Envelope left, Envelope right)
        {
            return !(left == right);
        }
        /// <summary>
        /// Converts an Envelope structure to a SqlGeometry structure using the Envelop as an exterior ring. <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        /// </summary>     
        public Microsoft.SqlServer.Types.SqlGeometry ToSqlGeometry()
        {
            Microsoft.SqlServer.Types.SqlGeometryBuilder pGeometryBuilder = null;
            Microsoft.SqlServer.Types.SqlGeometry returnVal;
            // An empty envelope maps to SQL null instead of building a ring from NaN coordinates.
            if (this.IsEmpty)
            {
                returnVal = Microsoft.SqlServer.Types.SqlGeometry.Null;
                return returnVal;
            }

            pGeometryBuilder = new Microsoft.SqlServer.Types.SqlGeometryBuilder();
            // The spatial reference must be non-null here, since its WKID becomes the SRID.
            pGeometryBuilder.SetSrid(m_sr.WKID);
            pGeometryBuilder.BeginGeometry(OpenGisGeometryType.Polygon);
            // The ring runs (XMin, YMin), (XMin, YMax), (XMax, YMax), (XMax, YMin) and back to the
            // start. The closing line is required for a valid polygon ring.
            pGeometryBuilder.BeginFigure(XMin, YMin);
            pGeometryBuilder.AddLine(XMin, YMax);
            pGeometryBuilder.AddLine(XMax, YMax);
            pGeometryBuilder.AddLine(XMax, YMin);
            pGeometryBuilder.AddLine(XMin, YMin);
            pGeometryBuilder.EndFigure();
            pGeometryBuilder.EndGeometry();
            returnVal = pGeometryBuilder.ConstructedGeometry;
            return returnVal;
        }
        /// <summary>
        /// Converts an Envelope structure to a SqlGeography structure using the Envelop as an exterior ring and by using a World Geodetic System. <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        /// </summary>        
        public Microsoft.SqlServer.Types.SqlGeography ToSqlGeography()
        {
            Microsoft.SqlServer.Types.SqlGeographyBuilder pGeographyBuilder = null;
            Microsoft.SqlServer.Types.SqlGeography returnVal;
            if (this.IsEmpty)
            {
                returnVal = Microsoft.SqlServer.Types.SqlGeography.Null;
                return returnVal;
            }

            pGeographyBuilder = new Microsoft.SqlServer.Types.SqlGeographyBuilder();
            pGeographyBuilder.SetSrid(m_sr.WKID);
            pGeographyBuilder.BeginGeography(OpenGisGeographyType.Polygon);
            // Geography takes latitude first, and the corners go east along the bottom, north,
            // then west. That makes the ring counter-clockwise on the map, so geography treats the
            // box, not the rest of the globe, as the interior.
            pGeographyBuilder.BeginFigure(YMin, XMin);
            pGeographyBuilder.AddLine(YMin, XMax);
            pGeographyBuilder.AddLine(YMax, XMax);
            pGeographyBuilder.AddLine(YMax, XMin);
            pGeographyBuilder.AddLine(YMin, XMin);
            pGeographyBuilder.EndFigure();
            pGeographyBuilder.EndGeography();
            returnVal = pGeographyBuilder.ConstructedGeography;
            return returnVal;
        }
    }
}
