using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Resolvers;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.Types;

namespace DordeZa.Data.GeoDataTypes
{
    /// <summary>
    /// The Point structure stores the geometry of a two-dimensional point. You specify the point by setting its x- and y-coordinates.<remarks>The Point structure represents a 2D geometry with associated measure and z attributes. The API does not provide any support in operations on these attributes. </remarks>
    /// </summary>
    /// <filterpriority>1</filterpriority>
    [Serializable]
    [XmlType(TypeName = "Point")]
    public struct Point : IGeometry, ISpatialOperator
    {
        /// <summary>
        /// Represents Empty point.
        /// </summary>
        public static Point Empty;
        /// <summary>
        /// m_x and m_y carry the position. m_m and m_z use NaN to mean "not set".
        /// </summary>
        private Double m_x;
        private Double m_y;
        private Double m_m;
        private Double m_z;
        /// <summary>
        /// The coordinate constructors set ID to -1. default(Point) and the XML constructor leave
        /// it at 0.
        /// </summary>
        private int m_id;
        /// <summary>
        /// This is null unless assigned, and ToSqlGeometry and ToSqlGeography read WKID from it.
        /// </summary>
        private Proxies.SpatialReference m_sr;
        /// <summary>Initializes a new instance of the Point structure.</summary>
        /// <param name="m">Double that specifies the measure value attribute for the geometry point.</param>
        /// <param name="x">Double that specifies the x-coordinate of the geometry point.</param>
        /// <param name="y">Double that specifies the y-coordinate of the geometry point.</param>
        /// <param name="z">Double that specifies the height attribute for the geometry point.</param>
        public Point(Double x, Double y, Double m, Double z)
            : this()
        {
            m_x = x;
            m_y = y;
            m_m = m;
            m_z = z;
            m_id = -1;
        }
        /// <summary>Initializes a new instance of the Point structure.</summary>
        /// <param name="x">Double that specifies the x-coordinate of the geometry point.</param>
        /// <param name="y">Double that specifies the y-coordinate of the geometry point.</param>
        public Point(Double x, Double y)
            : this()
        {
            this.m_x = x;
            this.m_y = y;
            // NaN for Z and M marks a 2D point, so the SQL conversions emit only X and Y.
            this.m_z = double.NaN;
            this.m_m = double.NaN;
            this.m_id = -1;
        }
        /// <summary>Initializes a new instance of the Point structure using the specified string with XML format.</summary>
        public Point(string pStr)
            : this()
        {
            // this() zeroes every field first. Elements missing from the XML therefore stay 0, not
            // NaN, so a string without M and Z yields M = 0 and Z = 0.
            XmlTextReader pXmlReader = null;
            string fieldName = null;

            TextReader reader = new StringReader(pStr);
            pXmlReader = new XmlTextReader(reader);
            // With no resolver, no external entities or DTDs are fetched while parsing.
            pXmlReader.XmlResolver = null;

            while (pXmlReader.Read())
            {
                switch (pXmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Text nodes belong to the most recently opened element, so the last
                        // element name is remembered. Nesting is ignored, and the root "Point"
                        // element holds no text.
                        fieldName = pXmlReader.Name;
                        break;
                    case XmlNodeType.Text:
                        // Element names match case-insensitively, and unknown names are skipped.
                        // Numbers are read in the invariant culture, as ToString writes them, so
                        // "1.5" means 1.5 under any culture.
                        if (string.Compare(fieldName, "X", true) == 0)
                            this.m_x = double.Parse(pXmlReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        else if (string.Compare(fieldName, "Y", true) == 0)
                            this.m_y = double.Parse(pXmlReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        else if (string.Compare(fieldName, "M", true) == 0)
                            this.m_m = double.Parse(pXmlReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        else if (string.Compare(fieldName, "Z", true) == 0)
                            this.m_z = double.Parse(pXmlReader.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>Represents an empty point.</summary>
        static Point()
        {
            // Empty has all four coordinates NaN, so IsEmpty is true. Its ID is 0 and its
            // SpatialRef is null.
            Point.Empty = default(Point);
            Point.Empty.X = double.NaN;
            Point.Empty.Y = double.NaN;
            Point.Empty.M = double.NaN;
            Point.Empty.Z = double.NaN;
        }
        /// <summary>Gets or sets the x-coordinate of this Point.</summary>
        /// <returns>The x-coordinate of this Point.</returns>
        /// <filterpriority>1</filterpriority>
        public double X
        {
            get
            {
                return this.m_x;
            }
            set
            {
                this.m_x = value;
            }
        }
        /// <summary>Gets or sets the y-coordinate of this Point.</summary>
        /// <returns>The y-coordinate of this Point.</returns>
        /// <filterpriority>1</filterpriority>
        public double Y
        {
            get
            {
                return this.m_y;
            }
            set
            {
                this.m_y = value;
            }
        }
        /// <summary>Gets or sets the m-coordinate of this Point.</summary>
        /// <returns>The m-coordinate of this Point.</returns>
        /// <filterpriority>1</filterpriority>
        public double M
        {
            get
            {
                return this.m_m;
            }
            set
            {
                this.m_m = value;
            }
        }
        /// <summary>Gets or sets the z-coordinate of this Point.</summary>
        /// <returns>The z-coordinate of this Point.</returns>
        /// <filterpriority>1</filterpriority>
        public double Z
        {
            get
            {
                return this.m_z;
            }
            set
            {
                this.m_z = value;
            }
        }
        #region Public properties
        /// <summary>ID number for the geometry.</summary>
        /// <filterpriority>1</filterpriority>
        public int ID
        {
            get
            {
                return this.m_id;
            }
            set
            {
                this.m_id = value;
            }
        }
        /// <summary>Gets a value indicating whether this Point is empty.</summary>
        /// <returns>true if the x- or the y-coordinate is NaN; otherwise, false.</returns>
        /// <filterpriority>1</filterpriority>
        public bool IsEmpty
        {
            // The getter marshals as a one-byte value for unmanaged callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Only X and Y decide emptiness. A point with valid X and Y but NaN M and Z is not
                // empty.
                return double.IsNaN(this.m_x) || double.IsNaN(this.m_y);
            }
        }
        /// <summary>Gets or sets the SpatialReference for the current Point.</summary>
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
        /// <summary>Gets the GeometryType.</summary>
        /// <returns>A GeometryType Enumeration property.</returns>
        /// <filterpriority>2</filterpriority>
        public GeometryType GeometryType
        {
            get
            {
                return GeometryType.GeometryTypePoint;
            }
        }
        #endregion
        #region Public methods
        //
        // Resumen:
        //     Indicates if the current geometry and the one passed as argument are disjoint.
        //
        // Parámetros:
        //   Other:
        //     The geometry testing for the disjoint condition.
        //
        // Devuelve:
        //     A boolean indicating if the two geometries are disjoint or not.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Disjoint(IGeometry pGeometry)
        {
            // Passing this struct as IGeometry boxes a copy. SpatialOperations sees a snapshot,
            // and changes made through it do not reach this instance.
            return SpatialOperations.Disjoint(this, pGeometry);
        }
        //
        // Resumen:
        //     Indicates is the current geometry and the one passed as argument touches on their
        //     boundary points.
        //
        // Parámetros:
        //   Other:
        //     The other geometry to test the touches condition.
        //
        // Devuelve:
        //     A boolean indicating if the current geometry and the other touches on their
        //     boundary point.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Touches(IGeometry pGeometry)
        {
            return SpatialOperations.Touches(this, pGeometry);
        }
        //
        // Resumen:
        //     Indicates if the current geometry is within the geometry passed as argument.
        //
        // Parámetros:
        //   Other:
        //     The geometry to test the within condition.
        //
        // Devuelve:
        //     A boolean indicating if the current geometry is within the geometry passed as
        //     argument.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Within(IGeometry pGeometry)
        {
            return SpatialOperations.Within(this, pGeometry);
        }
        //
        // Resumen:
        //     Indicates if the geometry passed as argument is within the current geometry.
        //
        // Parámetros:
        //   Other:
        //     The geometry to test the contain condition.
        //
        // Devuelve:
        //     A boolean indicating if the current geometry contains the one passed as argument.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(IGeometry pGeometry)
        {
            return SpatialOperations.Contains(this, pGeometry);
        }
        //
        // Resumen:
        //     Indicates if the current geometry and the geometry passed as argument crosses.
        //
        // Parámetros:
        //   Other:
        //     The geometry to test the crosses condition.
        //
        // Devuelve:
        //     A boolean indicating if the current geometry crosses the one passed as argument.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Crosses(IGeometry pGeometry)
        {
            return SpatialOperations.Crosses(this, pGeometry);
        }
        //
        // Resumen:
        //     Indicates if the current geometry I and the geometry passed as argument overlaps.
        //
        // Parámetros:
        //   Other:
        //     The geometry to test the overlaps condition.
        //
        // Devuelve:
        //     A boolean indicating if the current geometry and the one passed as argument overlaps.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Overlaps(IGeometry pGeometry)
        {
            return SpatialOperations.Overlaps(this, pGeometry);
        }
        //
        // Resumen:
        //     Indicates if the current geometry I and the geometry passed as argument intersects.
        //
        // Parámetros:
        //   Other:
        //     The geometry to test the intersection condition.
        //
        // Devuelve:
        //     A boolean indicating if the current geometry and the one passed as argument intersects.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(IGeometry pGeometry)
        {
            return SpatialOperations.Intersects(this, pGeometry);
        }
        //
        // Resumen:
        //     Gets the minimum and maximum values of the envelope while setting these values
        //     into the x and y arguments.
        //
        // Parámetros:
        //   pXMin:
        //     The x minimum value of the geometry.
        //
        //   pYMin:
        //     The y minimum value of the geometry.
        //
        //   pXMax:
        //     The x maximum value of the geometry.
        //
        //   pYMax:
        //     The y maximum value of the geometry.
        public unsafe void GetExtent(double* pXMin, double* pYMin, double* pXMax, double* pYMax)
        {
            *pXMax = X;
            *pXMin = *pXMax;
            *pYMax = Y;
            *pYMin = *pYMax;

        }
        //
        // Resumen:
        //     Gets the minimum and maximum M value of the geometry while setting it into the
        //     value argument.
        //
        // Parámetros:
        //   pMin:
        //     The M minimum value.
        //
        //   pMax:
        //     The M maximum value.
        public unsafe void GetMExtent(double* pMin, double* pMax)
        {
            *pMax = m_m;
            *pMin = *pMax;
        }
        //
        // Resumen:
        //     Gets the minimum and maximum Z value of the geometry while setting it into the
        //     value argument.
        //
        // Parámetros:
        //   pMin:
        //     The Z minimum value.
        //
        //   pMax:
        //     The Z maximum value.
        public unsafe void GetZExtent(double* pMin, double* pMax)
        {
            *pMax = Z;
            *pMin = *pMax;
        }
        #endregion
        #region Public Overrides
        /// <summary>
        /// Returns a hash code built from the x- and y-coordinates.
        /// </summary>
        /// <returns>A hash code for the geometry point.</returns>
        public override int GetHashCode()
        {
            string pStr = null;
            int hashCode;
            // The two coordinates are concatenated as text without a separator, so different
            // points can share a hash code. For example, (1, 23) and (12, 3) both hash the string
            // "123". Equal points under == always share X and Y, so they also share this hash.
            pStr = Convert.ToString(this.m_x) + Convert.ToString(this.m_y);
            hashCode = pStr.GetHashCode();
            return hashCode;
        }
        /// <summary>
        /// Returns an string (XML format) that represents the geometry point.
        /// </summary>
        /// <returns>A string representation of the geometry point.</returns>
        /// <filterpriority>1</filterpriority>
        public override string ToString()
        {
            XmlTextWriter xmlWriter = null;
            System.Text.StringBuilder pStringBuilder = null;
            StringWriter writer = null;

            pStringBuilder = new System.Text.StringBuilder();
            writer = new StringWriter(pStringBuilder);
            xmlWriter = new XmlTextWriter(writer);
            // Elements are written in the order X, Y, M, Z inside a single "Point" root, which the
            // string constructor reads back.
            xmlWriter.WriteStartElement("Point");

            xmlWriter.WriteStartElement("X");
            // WriteRaw writes the number without escaping, in the invariant culture's format. NaN is
            // written as "NaN".
            xmlWriter.WriteRaw(Convert.ToString(this.m_x, System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Y");
            xmlWriter.WriteRaw(Convert.ToString(this.m_y, System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("M");
            xmlWriter.WriteRaw(Convert.ToString(this.m_m, System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Z");
            xmlWriter.WriteRaw(Convert.ToString(this.m_z, System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();
            // This closes the "Point" root. The StringBuilder holds the finished fragment once the
            // writer has written it out.
            xmlWriter.WriteEndElement();
            return pStringBuilder.ToString();
        }
        #endregion
        #region Public operators or operators overloading
        /// <summary>Moves the geometry by a specified value.</summary>
        public static Point operator +(Point pt, System.Drawing.SizeF sz)
        {
            // The two-argument constructor is used, so the result has NaN M and Z and ID -1, and
            // only the spatial reference is carried over. For example, (1, 2) + (3, 4) gives (4,
            // 6). SizeF holds floats, so offsets have single precision.
            Point pPoint = new Point(pt.X + sz.Width, pt.Y + sz.Height);
            pPoint.SpatialRef = pt.m_sr;
            return pPoint;
        }
        /// <summary>Checks for equality of two geometry points.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(Point left, Point right)
        {
            // All four coordinates and the spatial reference must match. double.Equals takes NaN
            // as equal to NaN, so a point without M and Z, or Point.Empty, equals itself.
            return (left.X.Equals(right.X) && left.Y.Equals(right.Y) && left.M.Equals(right.M) && left.Z.Equals(right.Z) && (left.SpatialRef == right.SpatialRef));
        }
        /// <summary>Checks for inequality of two geometry points.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(Point left, Point right)
        {
            // This is defined through == so the two operators always agree.
            return !(left == right);
        }
        /// <summary>Moves the geometry back by a specified value.</summary>
        public static Point operator -(Point left, System.Drawing.SizeF sz)
        {
            // As with +, M and Z become NaN and the spatial reference is kept. For example, (4, 6)
            // - (3, 4) gives (1, 2).
            Point pPoint = new Point(left.X - sz.Width, left.Y - sz.Height);
            pPoint.SpatialRef = left.m_sr;
            return pPoint;
        }
        /// <summary>Explicitly converts a Point structure to a SqlGeometry structure.</summary>
        /// <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        public static explicit operator Microsoft.SqlServer.Types.SqlGeometry(Point pt)
        {
            return pt.ToSqlGeometry();
        }
        /// <summary>Explicitly converts a Point structure to a SqlGeography structure.</summary>
        /// <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        public static explicit operator Microsoft.SqlServer.Types.SqlGeography(Point pt)
        {
            return pt.ToSqlGeography();
        }
        /// <summary>
        /// Converts an Point structure to a SqlGeometry structure.
        /// </summary>
        /// <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        public Microsoft.SqlServer.Types.SqlGeometry ToSqlGeometry()
        {
            Microsoft.SqlServer.Types.SqlGeometryBuilder pGeometryBuilder = null;
            Microsoft.SqlServer.Types.SqlGeometry returnVal;
            pGeometryBuilder = new Microsoft.SqlServer.Types.SqlGeometryBuilder();
            // SpatialRef must be set, because its WKID becomes the SRID. A null reference throws
            // before anything is built.
            pGeometryBuilder.SetSrid(this.SpatialRef.WKID);
            pGeometryBuilder.BeginGeometry(Microsoft.SqlServer.Types.OpenGisGeometryType.Point);
            // Z and M are emitted only when both are present. If just one is set, the point is
            // written as 2D and the other value is dropped.
            if ((!Double.IsNaN(this.Z) && !Double.IsNaN(this.M)))
                pGeometryBuilder.BeginFigure(this.X, this.Y, this.Z, this.M);
            else
                pGeometryBuilder.BeginFigure(this.X, this.Y);
            pGeometryBuilder.EndFigure();
            pGeometryBuilder.EndGeometry();
            returnVal = pGeometryBuilder.ConstructedGeometry;
            return returnVal;
        }
        /// <summary>
        /// Converts an Point structure to a SqlGeography structure by using a World Geodetic System. <remarks>Supported versions: 2008, 2008R2 and greater</remarks>
        /// </summary>
        public Microsoft.SqlServer.Types.SqlGeography ToSqlGeography()
        {
            Microsoft.SqlServer.Types.SqlGeographyBuilder pGeographyBuilder = null;
            Microsoft.SqlServer.Types.SqlGeography returnVal;
            pGeographyBuilder = new Microsoft.SqlServer.Types.SqlGeographyBuilder();
            // The geography value gets the same SRID as the geometry conversion, read from
            // SpatialRef, which must be non-null.
            pGeographyBuilder.SetSrid(this.SpatialRef.WKID);
            pGeographyBuilder.BeginGeography(Microsoft.SqlServer.Types.OpenGisGeographyType.Point);

            if ((!Double.IsNaN(this.Z) && !Double.IsNaN(this.M)))
                pGeographyBuilder.BeginFigure(this.Y, this.X, this.Z, this.M);
            else
                pGeographyBuilder.BeginFigure(this.Y, this.X);
            pGeographyBuilder.EndFigure();
            pGeographyBuilder.EndGeography();
            returnVal = pGeographyBuilder.ConstructedGeography;
            return returnVal;
        }
        #endregion
    }
}
