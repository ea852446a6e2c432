using DordeZa.Data.GeoDataClient;
using DordeZa.Data.GeoDataTypes;
using DordeZa.Data;

namespace DordeZa.Data.GeoDataClient
{
    /// <summary>
    /// This class is used as input to Fill, Update, or Select and is a subclass on GeoDataParameter
    /// It is used for server side filtering and spatial operations.
    /// </summary>
	public class GeoDataSpatialParameter :GeoDataParameter
	{
        /// <summary>
        /// The relationship type picks which ISpatialOperator test is run against each row's shape
        /// when rows are filtered.
        /// </summary>
        private SpatialRelType m_relType;
        private string m_pRelString;
        private Proxies.SpatialReference m_outputSR;
        
        /// <summary>
        /// Constructs and returns a SpatialParameter object
        /// </summary>
        /// <param name="relType">Spatial relationship type</param>
        /// <param name="relString">Value used during evaluation of relationship(e.g. 9-Intersections Model)</param>
        /// <param name="outputSR">Spatial reference of IGeometry passed to server during evaluation of relationship</param>
        public GeoDataSpatialParameter(SpatialRelType relType, string relString, Proxies.SpatialReference outputSR)
        {
            // Values are stored as given and none are checked here. A null relString or outputSR
            // stays null.
            m_relType = relType;
            m_pRelString = relString;
            m_outputSR = outputSR;
        }

        /// <summary>
        /// Constructs and returns a SpatialParameter object
        /// </summary>
        public GeoDataSpatialParameter()
        {
        }

        /// <value>Gets or Sets the Spatial Relationship type for the filter</value>
        public SpatialRelType SpatialRelType
        {
            // Changing the relationship type after construction affects the next filtering call
            // that reads this parameter.
            set { m_relType = value; }
            get { return m_relType; }
        }

        /// <value>Gets or Sets the output SpatialReference of the spatial filter results.</value>
        public Proxies.SpatialReference OutputSpatialReference
        {
            set { m_outputSR = value; }
            get { return m_outputSR; }
        }

        /// <value>Gets or Sets the string used in the evaluation of the spatial relationship</value>
        public string SpatialRelString
        {
            set { m_pRelString = value; }
            get { return m_pRelString; }
        }
    }
}
