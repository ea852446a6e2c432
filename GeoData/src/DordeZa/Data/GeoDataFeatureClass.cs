using System;
using System.Collections;
using System.Data;
using System.Text;

using DordeZa.Data.GeoDataTypes;
using DordeZa.Data.GeoDataClient;
using DordeZa.Data;

namespace DordeZa.Data
{
    /// <summary>
    /// GeoDataFeatureClass is the class that supports editing featureclasses in a dataset.
    /// It contains the geometry, and attributes of each feature and supports searching and calculations using vector geometry.
    /// All features contained by a GeoDataFeatureClass must have the same geometry type and SpatialReference.
    /// Like a GeoDataTable, it is unconnected to the service, so changes must be comitted using the Communicator's Update method.
    /// It will act as a featureclass should, except that shapefiles may not be physically removed from the featureclass, but instead marked for deletion
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType("GeoDataFeatureClass")]
	public partial class GeoDataFeatureClass : DataTable
	{
        internal Proxies.SpatialReference m_spatialReference;
        private Envelope m_extent;                           // Minimum bound of all shapes in featureclass
        private double m_gridSize;                            // Indexing grid size
        
        /// <summary>
        /// Copies only the column layout of pDT through InitClass. Rows are not copied.
        /// </summary>
        internal GeoDataFeatureClass(DataTable pDT, Proxies.SpatialReference sr, double gridSize)
            : base(pDT.TableName)
        {
            // If setup fails, the partly built table is disposed before the exception is rethrown.
            try
            {
                m_spatialReference = sr;
                m_gridSize = gridSize;
                // Unlike the name-based public constructor, this one does not first set m_extent
                // to Envelope.Empty.
                m_extent.SpatialRef = this.m_spatialReference;

                this.InitClass(pDT);
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        internal GeoDataFeatureClass(String pName)
            : base(pName)
        {
        }

        internal GeoDataFeatureClass()
        {
        }

        /// <summary>
        /// Constructs and returns a GeoDataFeatureClass
        /// </summary>
        /// <param name="pName">The FeatureClass name.</param>
        /// <param name="sr">The Spatial Reference of the FeatureClass.</param>
        /// <param name="gridSize">The grid size to use for indexing features</param>
        public GeoDataFeatureClass(String pName, Proxies.SpatialReference sr, double gridSize)
            :base(pName)
        {
            try
            {
                m_spatialReference = sr;
                m_gridSize = gridSize;
                m_extent = Envelope.Empty;
                m_extent.SpatialRef = this.m_spatialReference;
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructs and returns a GeoDataFeatureClass
        /// </summary>
        /// <param name="sr">Spatial reference of the FeatureClass.</param>
        /// <param name="gridSize">The grid size to use for indexing features</param>
        public GeoDataFeatureClass(Proxies.SpatialReference sr, double gridSize)
        {
            try
            {
                m_spatialReference = sr;
                m_gridSize = gridSize;
                m_extent.SpatialRef = this.m_spatialReference;
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <value> Get the index of the shape field</value>
        public int ShapeFieldIndex
        {
            get
            {
                // The shape column is the first column whose type implements IGeometry. If there
                // is none, the result is -1.
                foreach (DataColumn dc in this.Columns)
                {
                    Type t = dc.DataType;

                    Type[] interfaces = t.GetInterfaces();

                    for (int j = 0; j < interfaces.Length; j++)
                    {
                        if (interfaces[j] == typeof(IGeometry))
                        {
                            return dc.Ordinal;
                        }
                    }
                }
                return -1;
            }
        }

        /// <value>Gets the name of the shape field</value>
        public string ShapeFieldName
        {
            get 
            {
                // Uses the same rule as ShapeFieldIndex, so both always name the same column.
                foreach (DataColumn dc in this.Columns)
                {
                    Type t = dc.DataType;

                    Type[] interfaces= t.GetInterfaces();

                    for (int j = 0; j < interfaces.Length; j++)
                    {
                        if (interfaces[j] == typeof(IGeometry))
                        {
                            return dc.ColumnName;
                        }
                    }
                }

                return null;
            } 
        }

        /// <value>
        /// Gets the index of Object Id field. Returns -1 if not found.  All GeoData featureclasses should
        /// have an id field
        /// </value>
        public int OIDFieldIndex
        {
            get
            {
                foreach (DataColumn dc in this.Columns)
                {
                    // The OID column is the first AutoIncrement column. InitClass also makes such
                    // a column the primary key.
                    if (dc.AutoIncrement)
                    {
                        return dc.Ordinal;
                    }
                }
                return -1;
            }
        }

        /// <value>Gets the name of the Object Id field. Null is returned if no Id field exists.</value>
        public string OIDFieldName
        {
            get
            {
                int i;
                DataColumn pDC=null;
                int count =  this.Columns.Count;

                for (i = 0; i < count; i++)
                {
                    pDC = Columns[i];
                    if (pDC.AutoIncrement)
                    {
                        return pDC.ColumnName;
                    }
                }
                return null;
            }
        }

        /// <value>Gets the GeometryType contained by the shape column.</value>
        public GeometryType ShapeType
        {
            get
            {
                int i;
                Type pType=null;
                DataColumn pDC=null;
                int count= this.Columns.Count;

                for (i = 0; i < count; i++)
                {
                    pDC = Columns[i];

                    // Only exact type matches count, and the first geometry-typed column decides
                    // the result.
                    pType = pDC.DataType;

                    if (pType == typeof(Point))
                    {
                        return GeometryType.GeometryTypePoint;
                    }
                    else if (pType == typeof(MultiPoint))
                    {
                        return GeometryType.GeometryTypeMultiPoint;
                    }
                    else if (pType == typeof(Envelope))
                    {
                        return GeometryType.GeometryTypeEnvelope;
                    }
                    else if (pType == typeof(Polyline))
                    {
                        return GeometryType.GeometryTypePolyline;
                    }
                    else if (pType == typeof(Polygon))
                    {
                        return GeometryType.GeometryTypePolygon;
                    }
                }
                return GeometryType.GeometryTypeNull;
            }
        }

        /// <value>Gets the extent of the geometry in the GeoDataFeatureClass</value>
        public unsafe Envelope Extent
        {
            get
            {
                double xMin, yMin, xMax, yMax;
                int shapeIndex = ShapeFieldIndex;
                // The box is built again on each read from the shapes of the current rows, in the
                // class's spatial reference.
                m_extent = Envelope.Empty;
                m_extent.SpatialRef = this.m_spatialReference;
                foreach (DataRow pRow in Rows)
                {
                    if (shapeIndex < 0 || pRow.RowState == DataRowState.Deleted || pRow.IsNull(shapeIndex)) continue;
                    ((IGeometry)pRow[shapeIndex]).GetExtent(&xMin, &yMin, &xMax, &yMax);
                    m_extent = Envelope.Union(m_extent, new Envelope(xMin, yMax, xMax - xMin, yMax - yMin));
                }
                return m_extent;
            }
        }

        /// <value>Gets the spatial reference of the class</value>
        public Proxies.SpatialReference SpatialRef
        {
            get
            {
                return m_spatialReference;
            }
        }

        /// <value>Gets the grid size used in indexing.</value>
        public double GridSize
        {
            get
            {
                return m_gridSize;
            }
        }

        /// <value>Gets a GeoDataFeatureCollection of features in the FeatureClass</value>
        public GeoDataFeatureCollection Features
        {
            get
            {
                // A new collection wrapper is created on every access.
                return new GeoDataFeatureCollection(this);
            }
        }

        /// <summary>
        /// Constructs a new GeoDataFeature for the table, using column information
        /// and any normal DataColumn extended properties
        /// </summary>
        /// <returns>A new GeoDataFeature object</returns>
        public GeoDataFeature NewFeature()
        {
            // NewRow goes through NewRowFromBuilder, so the cast yields a GeoDataFeature.
            return NewRow() as GeoDataFeature;
        }

        /// <summary>
        /// Drops the spatial index for the featureclass from the GeoDataSet
        /// </summary>
        public void DropSpatialIndex()
        {
            String tableName=null;
            String spTableName=null;
            DataSet pDS = null;
            DataTableCollection pDSTables = null;

            tableName = TableName;
            // The index table's name is derived from this table's name, so renaming the table
            // changes which index table is found.
            spTableName = GeoDataSet.GetSpatialIndexName(tableName);

            pDS = DataSet;
            pDSTables = pDS.Tables;

            if (!pDSTables.Contains(spTableName)) return;

            // Removing the table leaves the pending edits of the DataSet's rows as they are, for a
            // later Update to send.
            pDSTables.Remove(spTableName);
        }

		/// <summary>
		/// Gets features contained by the FeatureClass according to parameter filters
		/// </summary>
		/// <param name="pFilterExpression">DataSQL expression</param>
        /// <param name="pSpatialFilter">SpatialFilter for a spatial query</param>
		/// <param name="sort">Sort expression</param>
        /// <param name="recordStates">An enum describing record state</param>
		/// <returns>Array of GeoDataFeatures</returns>
        public GeoDataFeature[]  SelectFeatures(String pFilterExpression, DordeZa.Data.GeoDataClient.GeoDataSpatialParameter pSpatialFilter, String sort, DataViewRowState recordStates)
        {
            GeoDataFeature[] results=null;
            DataRow[] rows =null;

            if (pSpatialFilter == null)
            {
                rows = Select(pFilterExpression,sort, recordStates);
                results = ToFeatureArray(rows);
            }
            else
            {
                // GetFilteredRows keeps the sorted order of the rows it is given.
                results = GetFilteredRows(Select(pFilterExpression, sort, recordStates), pSpatialFilter);
            }
            return results;
        }

        /// <summary>
        /// Gets features for the FeatureClass according to parameter filters
        /// </summary>
        /// <param name="pFilterExpression">DataSQL expression</param>
        /// <param name="pSpatialFilter">SpatialFilter for a spatial query</param>
        /// <param name="sort">Sort expression</param>
        /// <returns>Array of GeoDataFeatures</returns>
        public GeoDataFeature[] SelectFeatures(string pFilterExpression,DordeZa.Data.GeoDataClient.GeoDataSpatialParameter pSpatialFilter, string sort)
        {
            GeoDataFeature[] results=null;
            DataRow[] rows=null;

            if (pSpatialFilter == null)
            {
                rows = Select(pFilterExpression, sort);
                results = ToFeatureArray(rows);
            }
            else
            {
                results = GetFilteredRows(Select(pFilterExpression, sort), pSpatialFilter);
            }

            return results;
        }

        /// <summary>
        /// Gets features for the FeatureClass according to parameter filters
        /// </summary>
        /// <param name="pFilterExpression">DataSQL expression</param>
        /// <param name="pSpatialFilter">SpatialFilter for a spatial query</param>
        /// <returns>Array of GeoDataFeatures</returns>
        public GeoDataFeature[] SelectFeatures(String pFilterExpression, DordeZa.Data.GeoDataClient.GeoDataSpatialParameter pSpatialFilter)
        {
            GeoDataFeature[] results=null;
            DataRow[] pFilteredRows = null;

            if (pSpatialFilter == null)
            {
                pFilteredRows = Select(pFilterExpression);
                results = ToFeatureArray(pFilteredRows);
            }
            else if ((pFilterExpression != null) && (pFilterExpression.Length > 0))
            {
                pFilteredRows = Select(pFilterExpression);
                results = GetFilteredRows(pFilteredRows, pSpatialFilter);
            }
            else
            {
                // When there is no expression, the candidates come from the spatial index instead
                // of a full table scan.
                results = GetFilteredRowsFromIndex(pSpatialFilter);
            }

            return results;
        }

        /// <summary>
        /// Gets all Features in the featureclass
        /// </summary>
        /// <returns>Array of GeoDataFeatures</returns>
        public GeoDataFeature[] SelectFeatures()
        {
            DataRow[] rows = null;
            rows = Select();
            GeoDataFeature[] features = ToFeatureArray(rows);
            return features;
        }

        #region Protected methods

        protected override DataRow NewRowFromBuilder(DataRowBuilder pDataBuilder)
        {
            string shapeFieldName = null;
            string oidFieldName = null;
            int shapeFieldIndex;

            // Column positions are looked up for each new row, so a schema change is picked up by
            // the next row created.
            int oidFieldIndex = OIDFieldIndex;

            oidFieldName = OIDFieldName;

            shapeFieldIndex = ShapeFieldIndex;
            shapeFieldName = ShapeFieldName;

            return new GeoDataFeature(pDataBuilder, oidFieldIndex, oidFieldName, shapeFieldIndex, shapeFieldName);
        }

        /// <summary>
        /// Keeps the spatial index current: an added or changed row, or one whose changes are
        /// rejected, gets its box written again through UpdateSpatialIndex.
        /// </summary>
        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            base.OnRowChanged(e);
            IndexFeature(e.Row);
        }

        /// <summary>
        /// Removes the row's entry from the spatial index while the row can still be read.
        /// </summary>
        protected override void OnRowDeleting(DataRowChangeEventArgs e)
        {
            base.OnRowDeleting(e);
            DataTable pIndexTable = SpatialIndexTable;
            GeoDataFeature pGDF = e.Row as GeoDataFeature;

            if (pIndexTable == null || pGDF == null || OIDFieldIndex < 0 || pGDF.IsNull(OIDFieldIndex)) return;

            DataRow[] DR = pIndexTable.Select(TableDefs.c_Spatial_Index_Fn_FeatureID + " = " + pGDF.ObjectID.ToString());
            for (int i = 0; i < DR.Length; i++)
            {
                DR[i].Delete();
            }
        }

        #endregion

        #region Private and Internal methods

        /// <summary>
        /// The "&lt;name&gt;_SHAPE_Index" table of this class in its DataSet, or null.
        /// </summary>
        private DataTable SpatialIndexTable
        {
            get
            {
                string spTableName = GeoDataSet.GetSpatialIndexName(TableName);
                if (DataSet == null || !DataSet.Tables.Contains(spTableName)) return null;
                return DataSet.Tables[spTableName];
            }
        }

        /// <summary>
        /// Adds the spatial index table beside this class in its DataSet and fills it from the
        /// current rows; from then on OnRowChanged keeps it current. Each index row holds the
        /// feature's ObjectID and its bounding box in grid units (see UpdateSpatialIndex). Does
        /// nothing when the DataSet already has a table of that name.
        /// </summary>
        internal void CreateSpatialIndex()
        {
            int i;
            DataTable pIndexTable = null;
            DataColumn pDC = null;
            SpatialIndexField pField = null;
            string[] names = { TableDefs.c_Spatial_Index_Fn_FeatureID, TableDefs.c_Spatial_Index_Fn_MinGX,
                TableDefs.c_Spatial_Index_Fn_MinGY, TableDefs.c_Spatial_Index_Fn_MaxGX, TableDefs.c_Spatial_Index_Fn_MaxGY };
            string spTableName = GeoDataSet.GetSpatialIndexName(TableName);

            if (DataSet.Tables.Contains(spTableName)) return;

            pIndexTable = new DataTable(spTableName);
            for (i = 0; i < names.Length; i++)
            {
                // The first field is the feature ID, the key of the table; the four grid bounds
                // are doubles.
                pField = new SpatialIndexField();
                pField.pName = names[i];
                pField.pType = (i == 0) ? typeof(int) : typeof(double);
                pField.AllowDBNull = (i != 0);
                pField.IsUnique = (i == 0);

                pDC = new DataColumn(pField.pName, pField.pType);
                pDC.AllowDBNull = pField.AllowDBNull;
                pDC.AutoIncrement = pField.AutoInc;
                pDC.ReadOnly = pField.ReadOnly;
                pDC.Unique = pField.IsUnique;
                pIndexTable.Columns.Add(pDC);
            }
            pIndexTable.PrimaryKey = new DataColumn[] { pIndexTable.Columns[0] };
            DataSet.Tables.Add(pIndexTable);

            for (i = 0; i < Rows.Count; i++)
            {
                IndexFeature(Rows[i]);
            }
        }

        /// <summary>
        /// Writes the row's bounding box to the spatial index, if there is one. Rows without an
        /// ObjectID column or shape, and deleted or detached rows, are left out, and so are rows
        /// that come while the DataSet's constraints are off: ReadXml and Merge then bring the
        /// index table's own rows along.
        /// </summary>
        private unsafe void IndexFeature(DataRow pRow)
        {
            double xMin = double.NaN, yMin = double.NaN, xMax = double.NaN, yMax = double.NaN;
            DataTable pIndexTable = SpatialIndexTable;
            GeoDataFeature pGDF = pRow as GeoDataFeature;

            if (pIndexTable == null || pGDF == null || OIDFieldIndex < 0 || ShapeFieldIndex < 0) return;
            if (!DataSet.EnforceConstraints) return;
            if (pGDF.RowState == DataRowState.Deleted || pGDF.RowState == DataRowState.Detached) return;
            if (pGDF.IsNull(ShapeFieldIndex) || pGDF.IsNull(OIDFieldIndex)) return;

            pGDF.Shape.GetExtent(&xMin, &yMin, &xMax, &yMax);
            UpdateSpatialIndex(pIndexTable, pGDF.ObjectID, xMin, yMin, xMax, yMax);
        }

        /// <summary>
        /// Candidates are the rows whose box in the spatial index meets the filter geometry's box;
        /// only they get the exact test of GetFilteredRows. Without an index table, an ObjectID
        /// column or a filter geometry every row is a candidate.
        /// </summary>
        private unsafe GeoDataFeature[] GetFilteredRowsFromIndex(DordeZa.Data.GeoDataClient.GeoDataSpatialParameter pSpatialFilter)
        {
            int i;
            double xMin = double.NaN, yMin = double.NaN, xMax = double.NaN, yMax = double.NaN;
            DataTable pIndexTable = SpatialIndexTable;
            IGeometry pFilterGeometry = pSpatialFilter.Value as IGeometry;
            System.Collections.Generic.HashSet<int> fids = null;
            System.Collections.Generic.List<DataRow> pCandidates = null;
            DataRow[] rows = Select();

            if (pIndexTable == null || pFilterGeometry == null || OIDFieldIndex < 0)
            {
                return GetFilteredRows(rows, pSpatialFilter);
            }

            // The filter's box in the grid units of the index.
            pFilterGeometry.GetExtent(&xMin, &yMin, &xMax, &yMax);
            xMin = (xMin - SpatialIndexGrid.OriginX) / m_gridSize;
            yMin = (yMin - SpatialIndexGrid.OriginY) / m_gridSize;
            xMax = (xMax - SpatialIndexGrid.OriginX) / m_gridSize;
            yMax = (yMax - SpatialIndexGrid.OriginY) / m_gridSize;

            fids = new System.Collections.Generic.HashSet<int>();
            foreach (DataRow pDR in pIndexTable.Select())
            {
                if ((double)pDR[TableDefs.c_Spatial_Index_Fn_MinGX] > xMax || (double)pDR[TableDefs.c_Spatial_Index_Fn_MaxGX] < xMin ||
                    (double)pDR[TableDefs.c_Spatial_Index_Fn_MinGY] > yMax || (double)pDR[TableDefs.c_Spatial_Index_Fn_MaxGY] < yMin)
                {
                    continue;
                }
                fids.Add((int)pDR[TableDefs.c_Spatial_Index_Fn_FeatureID]);
            }

            // Rows keep their table order.
            pCandidates = new System.Collections.Generic.List<DataRow>();
            for (i = 0; i < rows.Length; i++)
            {
                if (fids.Contains((rows[i] as GeoDataFeature).ObjectID))
                {
                    pCandidates.Add(rows[i]);
                }
            }
            return GetFilteredRows(pCandidates.ToArray(), pSpatialFilter);
        }
        
        private void UpdateSpatialIndex(DataTable pDataTable, int fid, double xMin, double yMin, double xMax, double yMax)
        {
            DataRow pDR = null;
            StringBuilder pSB=null;
            DataRow[] DR=null;

            // Looks up an existing index row for this feature so that an update overwrites it
            // instead of adding a duplicate.
            pSB = new StringBuilder(TableDefs.c_Spatial_Index_Fn_FeatureID);
            pSB.Append(" = ");
            pSB.Append(fid.ToString());
            DR = pDataTable.Select(pSB.ToString());

            if (DR.Length == 0)
            {
                pDR = pDataTable.NewRow();
            }
            else
            {
                pDR = DR[0];
            }

            pDR[TableDefs.c_Spatial_Index_Fn_FeatureID] = fid;
            // Grid coordinates are the offset from the SpatialIndexGrid origin divided by the grid size.
            // Example: xMin 25, origin 5, gridSize 10 gives (25 - 5) / 10 = 2. The result is not
            // rounded here.
            pDR[TableDefs.c_Spatial_Index_Fn_MinGX] = (xMin - SpatialIndexGrid.OriginX) / m_gridSize;
            pDR[TableDefs.c_Spatial_Index_Fn_MinGY] = (yMin - SpatialIndexGrid.OriginY) / m_gridSize;
            pDR[TableDefs.c_Spatial_Index_Fn_MaxGX] = (xMax - SpatialIndexGrid.OriginX) / m_gridSize;
            pDR[TableDefs.c_Spatial_Index_Fn_MaxGY] = (yMax - SpatialIndexGrid.OriginY) / m_gridSize;

            // A newly created row stays detached until it is added. An existing row is already in
            // the table and is updated in place.
            if (pDR.RowState == DataRowState.Detached)
            {
                pDataTable.Rows.Add(pDR);
            }
        }

        private GeoDataFeature[] GetFilteredRows(DataRow[] rows, DordeZa.Data.GeoDataClient.GeoDataSpatialParameter pSpatialFilter)
        {
            int i;
            int count = rows.Length;
            int foundCount;
            GeoDataFeature[] results=null;
            BitArray baFilters=null;
            object pFilterValue=null;
            GeoDataFeature pGF = null;

            ISpatialOperator pSpatialOp = null;

            SpatialRelType relType;

            // Value holds the filter geometry. When it is null, no spatial test is applied and
            // every row passes.
            pFilterValue = pSpatialFilter.Value;

            if (pFilterValue == null)
            {
                results = ToFeatureArray(rows);
                return (results);
            }

            relType = pSpatialFilter.SpatialRelType;
            // The as-cast gives null if the value does not implement ISpatialOperator.
            pSpatialOp = pFilterValue as ISpatialOperator;

            // Two passes: the first marks and counts matches, and the second fills an array of
            // exactly that size in the original row order.
            baFilters = new BitArray(count, false);

            foundCount = 0;

            for (i = 0; i < count; i++)
            {
                if (PassesFilter(rows[i], pSpatialOp, relType))
                {
                    baFilters.Set(i, true);
                    foundCount++;
                }
            }

            results = new GeoDataFeature[foundCount];

            int resultIndex = 0;
            for (i = 0; i < count; i++)
            {
                if (!baFilters[i]) continue;

                pGF = rows[i] as GeoDataFeature;
                results[resultIndex++] = pGF;
            }
            return results;
        }
        private GeoDataFeature[] ToFeatureArray(DataRowCollection pRows)
        {
            int i;
            GeoDataFeature[] features =null;
            int count;
            GeoDataFeature pFeature = null;

            count = pRows.Count;

            features = new GeoDataFeature[count];

            for (i = 0; i < count; i++)
            {
                pFeature = pRows[i] as GeoDataFeature;
                features[i] = pFeature;
            }

            return features;
        }

        private GeoDataFeature[] ToFeatureArray(DataRow[] rows)
        {
            int i;
            GeoDataFeature[] features = null;
            int count;
            GeoDataFeature pFeature =null;
            count = rows.Length;

            features = new GeoDataFeature[count];

            for (i = 0; i < count; i++)
            {
                pFeature = rows[i] as GeoDataFeature;
                features[i] = pFeature;
            }

            return features;
        }

        private bool PassesFilter(DataRow pRow, ISpatialOperator pFilterGeometry,
            SpatialRelType relType)
        {
            bool shouldIncludeRow;
            IGeometry pShape=null;
            GeoDataFeature pGDF=null;
            pGDF = pRow as GeoDataFeature;
            // Every row must be a GeoDataFeature, which NewRowFromBuilder ensures for rows created
            // by this table.
            pShape = pGDF.Shape;

            // The filter geometry is the operand. For example, Within asks whether the filter
            // geometry lies within the row's shape. Any relation not listed here, such as
            // disjoint, excludes the row.
            switch (relType)
            {
                case SpatialRelType.SpatialRelIntersects:
                    shouldIncludeRow = pFilterGeometry.Intersects(pShape);
                    break;
                case SpatialRelType.SpatialRelTouches:
                    shouldIncludeRow = pFilterGeometry.Touches(pShape);
                    break;
                case SpatialRelType.SpatialRelOverlaps:
                    shouldIncludeRow = pFilterGeometry.Overlaps(pShape);
                    break;
                case SpatialRelType.SpatialRelCrosses:
                    shouldIncludeRow = pFilterGeometry.Crosses(pShape);
                    break;
                case SpatialRelType.SpatialRelWithin:
                    shouldIncludeRow = pFilterGeometry.Within(pShape);
                    break;
                case SpatialRelType.SpatialRelContains:
                    shouldIncludeRow = pFilterGeometry.Contains(pShape);
                    break;
                default:
                    shouldIncludeRow = false;
                    break;
            }
            return shouldIncludeRow;
        }

        // This function is important because it represents how this class will
        // distinguish between different column types
        private void InitClass(DataTable pDT)
        {
            DataColumn pDC, pNewDC=null;
            int i;
            int j;
            DataColumn[] pDCArray;
            System.Data.PropertyCollection pProperties;
            Type pType;
            Type[] pTypes;
            System.Data.DataColumnCollection pSrcDataTableColumns = null;
            System.Data.DataColumnCollection pDestDataTableColumns = null;
            int colCount;

            pSrcDataTableColumns =pDT.Columns;
            pDestDataTableColumns = this.Columns;
            colCount = pSrcDataTableColumns.Count;
            for (i = 0; i < colCount; i++)
            {
                pDC = pSrcDataTableColumns[i];
                pNewDC = null;

                pType = pDC.DataType;

                pTypes = pType.GetInterfaces();

                for (j = 0; j < pTypes.Length; j++)
                {
                    // A geometry column becomes a GeoDataColumn that carries the spatial reference
                    // and grid size in its ExtendedProperties.
                    if (pTypes[j] == typeof(IGeometry))
                    {
                        pNewDC = new GeoDataColumn();
                        pProperties = pNewDC.ExtendedProperties;
                        pProperties["SpatialReference"] = this.m_spatialReference;
                        pProperties["GridSize"] = this.m_gridSize;
                        // Element mapping writes the shape as a child element in XML, not as an
                        // attribute.
                        pNewDC.ColumnMapping = MappingType.Element;
                    }
                }

                if (pNewDC == null) pNewDC = new DataColumn();

                pNewDC.ColumnName = pDC.ColumnName;
                pNewDC.MaxLength = pDC.MaxLength;
                pNewDC.AllowDBNull = pDC.AllowDBNull;
                pNewDC.AutoIncrement = pDC.AutoIncrement;
                pNewDC.DataType = pDC.DataType;
                pNewDC.ReadOnly = pDC.ReadOnly;
                pNewDC.Unique = pDC.Unique;

                Columns.Add(pNewDC);

                // Each AutoIncrement column replaces the primary key, so if there are several, the
                // last one wins.
                if (pDC.AutoIncrement)
                {
                    pDCArray = new DataColumn[1];
                    pDCArray[0] = pNewDC;
                    PrimaryKey = pDCArray;
                }
            }
        }
        #endregion
    }
}
