using System;
using System.Data;

namespace DordeZa.Data.GeoDataSetFactory
{
    /// <summary>
    /// The feature classes of a GeoDataSet: a view over its Tables that holds no list of its own,
    /// so a feature class removed from Tables also leaves this collection. Index i is the i-th
    /// GeoDataFeatureClass in Tables; plain tables, such as the spatial index tables, are skipped.
    /// </summary>
    [Serializable]
    public class GeoDataFeatureClassCollection
    {
        private GeoDataSet m_pDataSet;

        internal GeoDataFeatureClassCollection(GeoDataSet pDataSet)
        {
            this.m_pDataSet = pDataSet;
        }

        /// <value>Gets the number of feature classes in the GeoDataSet.</value>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (DataTable pDT in this.m_pDataSet.Tables)
                {
                    if (pDT is GeoDataFeatureClass) count++;
                }
                return count;
            }
        }

        /// <value>Gets the feature class at the index; an index outside 0..Count-1 throws.</value>
        public GeoDataFeatureClass this[int index]
        {
            get
            {
                int i = 0;
                foreach (DataTable pDT in this.m_pDataSet.Tables)
                {
                    GeoDataFeatureClass pFC = pDT as GeoDataFeatureClass;
                    if (pFC == null) continue;
                    if (i == index) return pFC;
                    i++;
                }
                throw new ArgumentOutOfRangeException("index");
            }
        }

        /// <summary>
        /// Adds the feature class to the GeoDataSet's Tables and builds its spatial index
        /// ("&lt;name&gt;_SHAPE_Index") beside it.
        /// </summary>
        public void Add(GeoDataFeatureClass pFC)
        {
            this.Add(pFC, true);
        }

        /// <summary>
        /// Adds the feature class to the GeoDataSet's Tables. With bCreateSpatialIndex false no
        /// index table is built, for example when one was read together with the data; an index
        /// table of that name, once in the GeoDataSet, is kept current as the rows change.
        /// </summary>
        public void Add(GeoDataFeatureClass pFC, bool bCreateSpatialIndex)
        {
            this.m_pDataSet.Tables.Add(pFC);
            if (bCreateSpatialIndex)
            {
                pFC.CreateSpatialIndex();
            }
        }
    }
}
