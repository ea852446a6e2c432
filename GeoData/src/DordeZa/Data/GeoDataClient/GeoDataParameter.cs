using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Resolvers;

namespace DordeZa.Data.GeoDataClient
{
    /// <summary>
    /// Represents a parameter to a GeoDataCommand, class that derives from System.Data.Common.DbParameter.  Used typically to specify a more detailed datatype or a spatial data type for the parameter value.
    /// </summary>
    public class GeoDataParameter : System.Data.Common.DbParameter, ICloneable
    {
        #region Private members
        /// <summary>
        /// Each constructor sets only the fields it names. The rest keep their defaults: an input
        /// direction, size 0, null value, null source column and false flags.
        /// </summary>
        private System.Data.DbType m_dbType;
        private System.Data.ParameterDirection m_direction = System.Data.ParameterDirection.Input;
        private bool m_isNullable;
        private int m_offset;
        private String m_pParameterName;
        private byte m_precision;
        private byte m_scale;
        private int m_size;
        private String m_pSourceColumn;
        private System.Data.DataRowVersion m_sourceVersionRow;
        private object m_pValue;
        /// <summary>
        /// The spatial type is kept separately from DbType, and neither property updates the other.
        /// </summary>
        private DordeZa.Data.GeoDataType m_geoType;
        private bool m_sourceColNullMapping;
        #endregion 
        #region .Ctor
        /// <summary>
        /// Initializes a new instance of GeoDataParameter with parameter name and spatial GeoDataType as well as spatial reference.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="geoType">An element of the GeoDataType that identifies the spatial data type.</param>
        /// <param name="size">The maximum size, in bytes, of the data within the column.</param>
        /// <param name="direction">The direction of the parameter.</param>
        /// <param name="isNullable">A boolean specifying if this parameter accepts null values.</param>
        /// <param name="precision">The maximum number of digits used to represent the Value property.</param>
        /// <param name="scale">The number of decimal places to which Value is resolved.</param>
        /// <param name="srcColumn">The name of the source column mapped to the DataSet and used for loading or returning the Value.</param>
        /// <param name="srcVersion"> One of the DataRowVersion values.</param>
        /// <param name="value">An System.Object that is the value of the parameter.</param>
        public GeoDataParameter(String name, DordeZa.Data.GeoDataType geoType, int size, System.Data.ParameterDirection direction, bool isNullable, byte precision, byte scale, String srcColumn, System.Data.DataRowVersion srcVersion, object value)
        {
            this.m_pParameterName = name;
            this.m_size = size;
            this.m_direction = direction;
            this.m_isNullable = isNullable;
            this.m_precision = precision;
            this.m_scale = scale;
            this.m_pSourceColumn = srcColumn;
            this.m_sourceVersionRow = srcVersion;
            // The value is stored as given, with no conversion or check against geoType.
            this.m_pValue = value;
            this.m_geoType = geoType;
        }
        /// <summary>
        /// Initializes a new instance of GeoDataParameter with parameter name, geodetic GeoDataType and size as well as spatial reference.
        /// </summary>
        /// <param name="pParam">The name of the parameter.</param>
        /// <param name="geoType">An element of the GeoDataType that identifies the geodetic data type.</param>
        /// <param name="s">The maximum size, in bytes, of the data within the column.</param>
        /// <param name="pStr">The spatial reference that represents the round shape of earth. Should be an element of the spatial reference system class.</param>
        public GeoDataParameter(String pParam, DordeZa.Data.GeoDataType geoType, int s, string pStr)
        {
            this.m_pParameterName = pParam;
            this.m_size = s;
            this.m_geoType = geoType;
        }
        /// <summary>
        /// Initializes a new instance of GeoDataParameter with parameter name, geodetic GeoDataType and size.
        /// </summary>
        /// <param name="pParam">The name of the parameter.</param>
        /// <param name="geoType">An element of the GeoDataType that identifies the geodetic data type.</param>
        /// <param name="s">The maximum size, in bytes, of the data within the column.</param>
        public GeoDataParameter(String pParam, DordeZa.Data.GeoDataType geoType, int s)
        {
            this.m_pParameterName = pParam;
            this.m_size = s;
            this.m_geoType = geoType;
        }
        /// <summary>
        /// Initializes a new instance of GeoDataParameter with parameter name and geodetic GeoDataType.
        /// </summary>
        /// <param name="pParam">The name of the parameter.</param>
        /// <param name="geoType">An element of the GeoDataType that identifies the geodetic data type.</param>
        public GeoDataParameter(String pParam, DordeZa.Data.GeoDataType geoType)
        {
            this.m_pParameterName = pParam;
            this.m_geoType = geoType;
        }
        /// <summary>Initializes a new instance of GeoDataParameter using a data source name and the value of the parameter.</summary>
        /// <param name="pParam">The name of the parameter.</param>
        /// <param name="pObject">An  object that represents the value of the parameter.</param>
        /// <filterpriority>1</filterpriority>
        public GeoDataParameter(String pParam, object pObject)
        {
            // Only the name and value are set, so GeoDataType keeps its default member.
            this.m_pParameterName = pParam;
            this.m_pValue = pObject;
        }
        /// <summary>Initializes a new instance of the GeoDataParameter class.</summary>
        /// <filterpriority>1</filterpriority>
        public GeoDataParameter()
        {
        }
        #endregion 

        #region Public members

        /// <summary>
        /// Gets or sets the System.Data.DbType of a GeoDataParameter.
        /// </summary>
        /// <returns>One of the System.Data.DbType values.</returns>
        /// <filterpriority>1</filterpriority>
        public override System.Data.DbType DbType
        {
            get
            {
                return this.m_dbType;
            }
            set
            {
                this.m_dbType = value;
            }
        }
        /// <summary>Gets or sets a value that indicates whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.</summary>
        /// <returns>One of the System.Data.ParameterDirection values.</returns>
        /// <filterpriority>1</filterpriority>
        public override System.Data.ParameterDirection Direction
        {
            get
            {
                return this.m_direction;
            }
            set
            {
                this.m_direction = value;
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates whether the parameter accepts null values.
        /// </summary>
        /// <returns>true if null values are accepted; otherwise, false. The default is false.</returns>
        /// <filterpriority>1</filterpriority>
        public override bool IsNullable
        {
            // bool marshals as a one-byte value here, as on the other interop-facing members.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.m_isNullable;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.m_isNullable = value;
            }
        }
        /// <summary>
        /// Gets or sets the offset to the Rowset column. At run time, the provider parses the query looking for "?" markers that represent parameters. The Offset property indicates the mapping between a parameter and its ordinal position in the query.
        /// </summary>
        public virtual int Offset
        {
            // Offset is not part of DbParameter. It is only stored here, and nothing in this class
            // uses it.
            get
            {
                return this.m_offset;
            }
            set
            {
                this.m_offset = value;
            }
        }
        /// <summary>
        /// Gets or sets the GeoDataType that represents the Geometry type as well as the Graph data types
        /// </summary>
        /// <value>
        /// A DordeZa.Data.GeoDataType that represents the Geometry type as well as the Graph data types
        /// </value>
        public virtual DordeZa.Data.GeoDataType GeoDataType
        {
            get
            {
                return this.m_geoType;
            }
            set
            {
                this.m_geoType = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the GeoDataParameter.
        /// </summary>
        /// <value>The name of the GeoDataParameter.</value>
        /// <returns>The name of the GeoDataParameter.</returns>
        /// <filterpriority>1</filterpriority>
        public override string ParameterName
        {
            get
            {
                return this.m_pParameterName;
            }
            set
            {
                this.m_pParameterName = value;
            }
        }
        /// <summary>Gets or sets the maximum number of digits used to represent the Value property.</summary>
        /// <returns>The maximum number of digits used to represent the Value property. The default value is 0, which indicates that the data provider sets the precision for Value.</returns>
        /// <filterpriority>1</filterpriority>
        public virtual byte Precision
        {
            get
            {
                return this.m_precision;
            }
            set
            {
                this.m_precision = value;
            }
        }
        /// <summary>Gets or sets the number of decimal places to which Value is resolved.</summary>
        /// <returns>The number of decimal places to which Value is resolved. The default is 0.</returns>
        /// <filterpriority>1</filterpriority>
        public virtual byte Scale
        {
            get
            {
                return this.m_scale;
            }
            set
            {
                this.m_scale = value;
            }
        }
        /// <summary>Gets or sets the maximum size, in bytes, of the data within the column.</summary>
        /// <returns>The maximum size, in bytes, of the data within the column.</returns>
        /// <filterpriority>1</filterpriority>
        public override int Size
        {
            get
            {
                return this.m_size;
            }
            set
            {
                this.m_size = value;
            }
        }
        /// <summary>Gets or sets the name of the source column that is mapped to the System.Data.DataSet and used for loading or returning the Value.</summary>
        /// <returns>The name of the source column that is mapped to the System.Data.DataSet.</returns>
        /// <filterpriority>1</filterpriority>
        public override string SourceColumn
        {
            get
            {
                return this.m_pSourceColumn;
            }
            set
            {
                this.m_pSourceColumn = value;
            }
        }
        /// <summary>Sets or gets a value that indicates whether the source column is nullable. This allows SqlCommandBuilder to correctly generate Update statements for nullable columns.</summary>
        /// <returns>true if the source column is nullable; false if it is not.</returns>
        /// <filterpriority>1</filterpriority>
        public override bool SourceColumnNullMapping
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.m_sourceColNullMapping;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.m_sourceColNullMapping = value;
            }
        }
        /// <summary>Resets the type associated with this GeoDataParameter.</summary>
        /// <filterpriority>1</filterpriority>
        public override void ResetDbType()
        {
            throw new System.Exception("Not Impl");
        }
        /// <summary>Gets or sets the DataRowVersion to use when you load Value.</summary>
        /// <returns>One of the System.Data.DataRowVersion values.</returns>
        /// <filterpriority>1</filterpriority>
        public override System.Data.DataRowVersion SourceVersion
        {
            get
            {
                return this.m_sourceVersionRow;
            }
            set
            {
                this.m_sourceVersionRow = value;
            }
        }
        /// <summary>Gets or sets the value of the parameter.</summary>
        /// <returns>An System.Object that is the value of the parameter. Default is null.</returns>
        /// <filterpriority>1</filterpriority>
        public override object Value
        {
            get
            {
                return this.m_pValue;
            }
            set
            {
                this.m_pValue = value;
            }
        }
        /// <summary>
        /// Clones the current instance of the GeoDataParameter.  Useful for deep copy the current parameter.
        /// </summary>
        /// <returns>A clone object.</returns>
        public virtual object Clone()
        {
            GeoDataParameter pCopy;
            ICloneable pValue;
            object returnVal = null;

            // MemberwiseClone copies every field shallowly. The later lines replace the reference
            // fields that need separate instances.
            returnVal = this.MemberwiseClone();
            pCopy = (GeoDataParameter)returnVal;
            // string.Copy gives the clone its own string instance, and a null name stays null.
            pCopy.m_pParameterName = this.m_pParameterName == null ? null : string.Copy(this.m_pParameterName);
            pCopy.m_pSourceColumn = this.m_pSourceColumn == null ? null : string.Copy(this.m_pSourceColumn);
            // The value is cloned only when it implements ICloneable. Otherwise the clone shares
            // the same object, and a boxed struct shares the same box.
            pValue = pCopy.m_pValue as ICloneable;
            if (pValue != null)
                pCopy.m_pValue = pValue.Clone();

            // returnVal and pCopy refer to the same object, so the fixed-up copy is what gets
            // returned.
            return returnVal;
        }
        /// <summary>
        /// Returns the name of the GeoDataParameter.
        /// </summary>
        /// <returns>
        /// The name of the GeoDataParameter.
        /// </returns>
        public override string ToString()
        {
            // With the parameterless constructor the name is null, and an empty string is returned.
            return this.m_pParameterName == null ? string.Empty : this.m_pParameterName.ToString();
        } 
        #endregion
    }
}
