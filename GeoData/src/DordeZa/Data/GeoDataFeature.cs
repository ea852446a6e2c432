using System;
using System.Data;
using System.Xml.Serialization;

namespace DordeZa.Data
{
    /// <summary>
    /// The aim of this class is to encapsulate the base concept of feature that presents in GIS data.
    /// This class provides some fields and functions to access the feature. Usually this class could be used after a query in feature class. 
    /// </summary>
    [Serializable]
    [System.Reflection.DefaultMember("Item")]
    [XmlRoot(ElementName = "GeoDataFeature")]
    public class GeoDataFeature : DataRow
    {
        #region Private Members
        /// <summary>
        /// These indices are fixed when the row is built, and ObjectID and Shape read cells by
        /// position rather than by name. If columns are added or reordered after rows exist, these
        /// accessors read the wrong cell.
        /// </summary>
        private int m_oidFieldIndex;
        private int m_shapeFieldIndex;
        private string m_pOIDFieldName;
        private string m_pShapeFieldName;
        #endregion

        #region Public Properties
        /// <summary>
        /// The column index of the OID column for the feature class.  The OID refers to the Object ID column that uniquely identifies each feature in a feature class.  Use the index of the row to obtain the value of the column.
        /// </summary>
        public int OIDFieldIndex
        {
            get
            {
                return m_oidFieldIndex;
            }
        }
        /// <summary>
        /// Gets the name of the column in geodatabase that stores the OID for the feature class.  The OID refers to the Object ID column that uniquely identifies each feature in a feature class.
        /// </summary>
        public string OIDFieldName
        {
            get
            {
                return m_pOIDFieldName;
            }
        }
        /// <summary>
        /// Gets the column index of the geometry/shape column for the feature class.
        /// </summary>
        public int ShapeFieldIndex
        {
            get
            {
                return m_shapeFieldIndex;
            }
        }
        /// <summary>
        /// Gets the name of the column in the geodatabase that stores the geometry/shape for the feature class.
        /// </summary>
        public string ShapeFieldName
        {
            get
            {
                return m_pShapeFieldName;
            }
        }
        /// <summary>
        /// Gets the OID value of the current feature object. The OID refers to the Object ID column that uniquely identifies each feature in a feature class.
        /// </summary>
        public int ObjectID
        {
            get
            {
                // Convert.ToInt32 throws on a DBNull cell and on values outside the Int32 range. A
                // 64-bit object ID above 2147483647 raises OverflowException.
                return Convert.ToInt32(this[m_oidFieldIndex]);
            }
        }
        /// <summary>
        /// Gets the shape of the feature with the spatial reference of its feature class.
        /// </summary>
        public DordeZa.Data.GeoDataTypes.IGeometry Shape
        {
            get
            {
                DordeZa.Data.GeoDataTypes.IGeometry pGeometry = null;
                GeoDataFeatureClass pTable = null;

                // The cast throws on a DBNull shape cell or on a value that does not implement
                // IGeometry.
                pGeometry = (DordeZa.Data.GeoDataTypes.IGeometry)this[m_shapeFieldIndex];
                // The owning table must be a GeoDataFeatureClass, otherwise this cast throws
                // InvalidCastException.
                pTable = (GeoDataFeatureClass)this.Table;
                // Casting object to an interface does not copy, so this assignment reaches the
                // object stored in the cell. For a boxed struct such as Point, the box held by the
                // row is changed, and later reads of the cell also carry the table's spatial
                // reference.
                pGeometry.SpatialRef = pTable.SpatialRef;

                return pGeometry;
            }
        }
        #endregion
        #region .Ctor
        /// <summary>
        /// Internal so that only the owning table's row factory creates features. The four indices
        /// and names are supplied there and never change afterwards.
        /// </summary>
        internal GeoDataFeature(DataRowBuilder pDataBuilder, int oidFieldIndex, String pOIDFieldName, int shapeFieldIndex, string pShapeFieldName)
           : base(pDataBuilder)
        {
            m_oidFieldIndex = oidFieldIndex;
            m_shapeFieldIndex = shapeFieldIndex;
            m_pOIDFieldName = pOIDFieldName;
            m_pShapeFieldName = pShapeFieldName;
        } 
        #endregion
    }
}
