/*
 * Extends DataSet so that some tables act as feature classes: tables paired with a spatial
 * reference and a grid size, held in a separate collection next to the ordinary tables. WriteXml
 * stores each feature class's spatial reference and grid size as XML-serialized ClassInfo text in
 * the dataset's extended properties, keyed by table name, and then writes schema and data
 * together. ReadXml loads that output into a scratch DataSet and rebuilds the feature classes
 * through CopyTable before copying the remaining tables as plain ones. The deserialization
 * constructor and ReadXmlSerializable take other routes: serialization info, or geometry-typed
 * columns. The helpers that convert between objects and XML text pass the text through a temporary
 * file.
 */
namespace DordeZa.Data
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Proxies;
    using DordeZa.Data.GeoDataSetFactory;
    using System.Collections.Generic;

    /// <summary>
    /// Marked serializable, with the protected (SerializationInfo, StreamingContext) constructor
    /// for deserialization. Implementing IXmlSerializable makes XmlSerializer call GetSchema,
    /// ReadXml and WriteXml instead of walking public members.
    /// </summary>
    [Serializable()]
    [DebuggerStepThrough, ToolboxBitmap("D:\\dotnet_stuff\\Research\\SOADev\\DotNetProviders\\GeoDatabaseClient\\GeodatabaseAdapter.bmp"), DesignerCategory("code"), ToolboxItem(true)]
    public class GeoDataSet : DataSet, IXmlSerializable
    {
        /// <summary>
        /// Feature classes of this dataset. Every constructor creates the collection with a
        /// back-reference to this instance, and FeatureClasses exposes it read-only.
        /// </summary>
        private GeoDataFeatureClassCollection m_pFCCollection;
        #region Instance Methods

        /// <summary>
        /// When the info carries an "XmlSchema" string, the dataset-level settings are copied from
        /// a scratch DataSet that reads it and its tables are merged in. Otherwise InitClass
        /// supplies defaults. The base GetSerializationData then reads the rest, and SchemaChanged
        /// is hooked to Tables and Relations.
        /// </summary>
        protected GeoDataSet(SerializationInfo info, StreamingContext context)
        {      
            DataSet dataSet = null;
            CollectionChangeEventHandler handler;     
            string xsdSchema = null;

            bool bInit = false;
            try
            {
                // Created before the schema is read so that everything after this line can reach
                // FeatureClasses.
                m_pFCCollection = new GeoDataFeatureClassCollection(this);
                xsdSchema = info.GetValue("XmlSchema", typeof(string)) as string;

                if (xsdSchema != null)
                {
                    dataSet = new DataSet();
                    // Reading into a separate DataSet lets its name, prefix, namespace, locale and
                    // flags be copied one by one before its structure is merged.
                    dataSet.ReadXmlSchema(new XmlTextReader(new System.IO.StringReader(xsdSchema)));
                    DataSetName = dataSet.DataSetName;
                    Prefix = dataSet.Prefix;
                    Namespace = dataSet.Namespace;
                    Locale = dataSet.Locale;
                    CaseSensitive = dataSet.CaseSensitive;
                    EnforceConstraints = dataSet.EnforceConstraints;
                    // preserveChanges false with MissingSchemaAction.Add brings in every table and
                    // column the schema defines that this dataset lacks.
                    Merge(dataSet, false, MissingSchemaAction.Add);
                    InitVars();
                }
                else
                {
                    InitClass();
                }
                GetSerializationData(info, context);
                handler = new CollectionChangeEventHandler(SchemaChanged);
                Tables.CollectionChanged += handler;
                Relations.CollectionChanged += handler;
                // bInit becomes true only after every step succeeded, so the finally block
                // disposes the half-built instance exactly when something above threw.
                bInit = true;
            }
            finally
            {
                if(!bInit){
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Passes the name to DataSet and creates an empty feature-class collection. Unlike the
        /// parameterless constructor, it applies no InitClass defaults and does not subscribe
        /// SchemaChanged.
        /// </summary>
        public GeoDataSet(string pName)
            : base(pName)
        {
            bool bInit = false;
            try
            {
                m_pFCCollection  = new GeoDataFeatureClassCollection(this);
                bInit = true;
            }
            finally
            {
                if (!bInit)
                {
                    base.Dispose(true);
                }
            }
            
        }

        /// <summary>
        /// Applies the InitClass defaults, subscribes SchemaChanged to table and relation changes,
        /// then creates the feature-class collection.
        /// </summary>
        public GeoDataSet()
        {
            CollectionChangeEventHandler handler = null;
            bool bInit = false;
            try
            {
                InitClass();
                handler = new CollectionChangeEventHandler(SchemaChanged);
                Tables.CollectionChanged += handler;
                Relations.CollectionChanged += handler;
                m_pFCCollection  = new GeoDataFeatureClassCollection(this);
                bInit = true;
            }
            finally
            {
                if (!bInit)
                {
                    base.Dispose(true);
                }
            }
        }

        #endregion

        #region Properties
        public GeoDataFeatureClassCollection FeatureClasses {
            get { return this.m_pFCCollection;  }
        }
        #endregion

        /// <summary>
        /// Implements the <see cref="System.Xml.Serialization.IXmlSerializable"/> interface.  Called by the XML serialization infrastructure to get the xsd.
        /// </summary>
        public XmlSchema GetSchema()
        {       
            // Returning null leaves the schema to ReadXml and WriteXml, which carry it inline
            // through XmlReadMode.ReadSchema and XmlWriteMode.WriteSchema.
            return null;
        }

        /// <summary>
        /// Implements the <see cref="System.Xml.Serialization.IXmlSerializable"/> interface.  Called by the XML serialization infrastructure to do the actual deserialization.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            // Rebuilds the dataset in two passes over a scratch DataSet. The first pass turns
            // tables with a usable ClassInfo entry into feature classes. The second copies every
            // table not yet recorded in loadedCols as a plain table.
            DataSet ds = null;
            int i;
            List<string> loadedCols = null;
            int tbl_count;
            SpatialReference pSR;
            string classExtPropName;
            DataTable pDT;
            DataTableCollection tbls = null;
            DataTable pDT2;
            string classInfoXml;
            System.Data.PropertyCollection dColClassProp;
            double grid_size;
            ds = new DataSet();

            try
            {
                // Any read failure is rethrown as a general Exception carrying the original as its
                // inner exception.
                ds.ReadXml(reader, XmlReadMode.ReadSchema); 
            }
            catch (Exception e) {
                throw new Exception ("Error reading dataset from xml.",e);          
            }

            //copy
            InitVars();
            this.DataSetName = ds.DataSetName;
            this.Prefix = ds.Prefix;
            this.Namespace = ds.Namespace;
            this.Locale = ds.Locale;
            this.CaseSensitive = ds.CaseSensitive;
            this.EnforceConstraints = ds.EnforceConstraints;

            tbls = ds.Tables;
            tbl_count = tbls.Count;
            loadedCols = new List<string>();

            for (i = 0; i < tbl_count; i++)
            {                
                pDT = tbls[i];
                classExtPropName = pDT.TableName;
                // WriteXml stores these entries on the dataset itself, one ClassInfo XML string
                // per feature class, keyed by its table name.
                dColClassProp = ds.ExtendedProperties;

                //load fcs
                if (dColClassProp != null)
                {
                    classInfoXml = null;
                    pSR = null;
                    grid_size = 0.0;

                    // A table with no entry makes the indexer return null, so ToString throws.
                    // That error and any ToClassInfo failure are swallowed, which leaves pSR null.
                    try
                    {
                        classInfoXml = dColClassProp[classExtPropName].ToString();

                        ClassInfo classInfo = ToClassInfo(classInfoXml);
                        pSR = classInfo.m_SR;
                        grid_size = classInfo.m_gridSize;
                    }
                    catch (Exception) { }

                    // Tables without a spatial reference are left for the second pass.
                    if (pSR == null) { continue; }         
                    CopyTable(pDT, pSR, grid_size, loadedCols);
                    loadedCols.Add(pDT.TableName);
                }
            }

            // Example: given "Roads", "Roads_SHAPE_Index" and "Lookup", where only "Roads" has an
            // entry, the first pass records "Roads" and "Roads_SHAPE_Index". This pass then copies
            // only "Lookup", and the index table is not copied at all.
            for (i = 0; i < tbl_count; i++)
            {              
                pDT2 = tbls[i];
                classExtPropName = pDT2.TableName;

                if (loadedCols.Contains(classExtPropName))
                { continue; }

                CopyTable(pDT2, null, 0.0, loadedCols);
            }

            // Marks every copied row Unchanged, so the loaded dataset reports no pending changes.
            AcceptChanges();
        }

        /// <summary>
        /// Implements the <see cref="System.Xml.Serialization.IXmlSerializable"/> interface.  Called by the XML serialization infrastructure to do the actual serialization.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            GeoDataFeatureClass pFC;
            int i;
            string classInfoXml;

            //Add extended properties for Feature classes, store the SR of the feature class with the string identifier 
            //This needs to happen before we write out the XML, otherwise, calling the base method overwrites all extended properties.
            for (i = 0; i < this.m_pFCCollection.Count; i++)
            {
                //Add the spatial reference as an extended property.
                pFC = this.m_pFCCollection[i];
               
                // ClassInfo bundles the two values ReadXml needs to rebuild this feature class.
                ClassInfo classInfo = new ClassInfo();
                classInfo.m_SR = pFC.SpatialRef;
                classInfo.m_gridSize = pFC.GridSize;

                classInfoXml = ToXML(classInfo);

                //only one property per feature class: an entry from an earlier call is replaced,
                //so a later change to the spatial reference or grid size is written.
                this.ExtendedProperties[pFC.TableName] = classInfoXml;
            }

            // WriteSchema writes the schema, including the extended properties set above, ahead of
            // the data, which is what ReadXml's XmlReadMode.ReadSchema expects to find.
            base.WriteXml(writer, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Clones the dataset structure.
        /// </summary>
        public override DataSet Clone()
        {
            GeoDataSet pGeoDS = null;

            // The base Clone copies structure but no rows; the as-cast yields the clone typed as
            // GeoDataSet.
            pGeoDS = base.Clone() as GeoDataSet;
            pGeoDS.InitVars();
            return pGeoDS;
        }

        /// <summary>
        /// Determines whether the <see cref="P:System.Data.DataSet.Tables"/> collection property should be serialized.
        /// </summary>
        protected override bool ShouldSerializeTables()
        {
            return false;
        }

        /// <summary>
        /// Determines whether the <see cref="P:System.Data.DataSet.Relations"/> collection property should be serialized.
        /// </summary>
        protected override bool ShouldSerializeRelations()
        {
            return false;
        }

        /// <summary>
        /// Reads the XML into a scratch DataSet, merges its tables in and copies its settings. Each
        /// table whose columns include one of the geometry types becomes a feature class. Its
        /// spatial reference and grid size come from that column's own extended properties, not
        /// from the dataset-level ClassInfo entries that WriteXml produces.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            DataSet dataSet = null;

            int colCount, j;
            DataTable table;
            SpatialReference pSR;
            System.Data.PropertyCollection extProperties;
            DataColumn column;
            DataColumnCollection columns;
            DataTableCollection tableCollection = null;
            string tblName;
            Type colType;
            double gridSize;
            int i, tblCount;
            string wkt = null;

            dataSet = new DataSet();
            // With no read mode given, the scratch DataSet reads any inline schema or infers one
            // from the data.
            dataSet.ReadXml(reader);
            Merge(dataSet, false, MissingSchemaAction.Add);
            InitVars();
            DataSetName = dataSet.DataSetName;
            Prefix = dataSet.Prefix;
            Namespace = dataSet.Namespace;
            Locale = dataSet.Locale;
            CaseSensitive = dataSet.CaseSensitive;
            EnforceConstraints = dataSet.EnforceConstraints;
            tableCollection = dataSet.Tables;
            tblCount = tableCollection.Count;
            for (i = 0; i < tblCount; i++)
            {
                table = tableCollection[i];
                tblName = table.TableName;
                columns = table.Columns;
                colCount = columns.Count;
                for (j = 0; j < colCount; j++)
                {
                    column = columns[j];
                    colType = column.DataType;
                    if (IsGeometryColumn(colType))
                    {
                        extProperties = column.ExtendedProperties;
                        wkt = extProperties["SpatialReference"] as string;
                        // The DataSet writes extended properties in the invariant culture, so the
                        // grid size is read back in it. A missing "GridSize" entry makes it throw.
                        gridSize = double.Parse(extProperties["GridSize"] as string, System.Globalization.CultureInfo.InvariantCulture);
                        // The spatial reference is always built as a GeographicCoordinateSystem,
                        // whatever the WKT text describes.
                        pSR = new GeographicCoordinateSystem();
                        pSR.WKT = wkt;
                        this.FeatureClasses.Add(new GeoDataFeatureClass(table, pSR, gridSize), false); 
                        // Only the first geometry column of a table is used; further ones are
                        // ignored.
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// Writes the dataset's schema into memory and parses it back as an XmlSchema object.
        /// </summary>
        protected override XmlSchema GetSchemaSerializable()
        {
            MemoryStream stream = new MemoryStream();
            WriteXmlSchema(new XmlTextWriter(stream, null));
            // Writing leaves the stream at its end, so it is rewound before the schema is read
            // back.
            stream.Position = 0;
            XmlSchema schema = XmlSchema.Read(new XmlTextReader(stream), null);
            return schema;
        }

        /// <summary>
        /// Example: "Roads" gives "Roads_SHAPE_Index". CopyTable records this name so that
        /// ReadXml's second pass skips the feature class's spatial-index table.
        /// </summary>
        internal static string GetSpatialIndexName(string pFCName)
        {
            StringBuilder pSB = new StringBuilder(pFCName);
            pSB.Append("_SHAPE_Index");
            return pSB.ToString();
        }

        internal void InitVars() { }

        /// <summary>
        /// Converts an object to an XML doc using reflection.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The XML text of the object.</returns>
        private string ToXML(object obj)
        {
            System.IO.TextReader tr = null;
            System.IO.TextWriter tw = null;
            string tmpFileName = null;
            string xmlTxt = null;
            System.Xml.Serialization.XmlSerializer pSerializer = null;

            pSerializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
            tmpFileName = System.IO.Path.GetTempFileName();
            // The temp file is closed and deleted whether or not serializing succeeds.
            try
            {
                using (tw = new System.IO.StreamWriter(tmpFileName)) pSerializer.Serialize(tw, obj);
                using (tr = new System.IO.StreamReader(tmpFileName)) xmlTxt = tr.ReadToEnd();
            }
            finally
            {
                System.IO.File.Delete(tmpFileName);
            }

            return xmlTxt;
        }

        /// <summary>
        /// Inverse of ToXML for ClassInfo: the text goes to a temporary file and is deserialized
        /// from there. Failures are rethrown as "Error parsing xml document.", which ReadXml
        /// swallows.
        /// </summary>
        private ClassInfo ToClassInfo(string str)
        {
            System.IO.TextReader tr = null;
            System.IO.TextWriter tw = null;
            string tmpFileName = null;

            try
            {
                tmpFileName = System.IO.Path.GetTempFileName();
                tw = new System.IO.StreamWriter(tmpFileName);
                // WriteLine adds a trailing newline after the root element, which XmlSerializer
                // passes over as whitespace.
                tw.WriteLine(str);
                tw.Close();
                System.Xml.Serialization.XmlSerializer pSerializer = null;
                System.Type t = typeof(ClassInfo);
                pSerializer = new System.Xml.Serialization.XmlSerializer(t);
                object pObj = null;
                using (tr = new System.IO.StreamReader(tmpFileName)) pObj = pSerializer.Deserialize(tr);
                return (ClassInfo)pObj;
            }
            catch (Exception pException) {
                throw new Exception("Error parsing xml document.", pException);
            }
            finally
            {
                // The temp file is deleted whether or not the text parses.
                if (tmpFileName != null) System.IO.File.Delete(tmpFileName);
            }
        }

        /// <summary>
        /// Same temporary-file round trip as ToClassInfo, but for a SpatialReference. The as-cast
        /// returns null if the deserialized object is of another type, and any failure is wrapped
        /// as "Error parsing xml.".
        /// </summary>
        private SpatialReference ToSpatialReference(string srText)
        {
            System.IO.TextReader tr = null;
            System.IO.TextWriter tw = null;
            string tmpFileName = null;

            try
            {
                tmpFileName = System.IO.Path.GetTempFileName();
                tw = new System.IO.StreamWriter(tmpFileName);
                tw.WriteLine(srText);
                tw.Close();

                System.Xml.Serialization.XmlSerializer pSerializer = null;
                pSerializer = new System.Xml.Serialization.XmlSerializer(typeof(SpatialReference));
                object pObj = null;

                tr = new System.IO.StreamReader(tmpFileName);
                pObj = pSerializer.Deserialize(tr);
                SpatialReference pSR = pObj as SpatialReference;
                tr.Close();

                return pSR;

            }
            catch (Exception pException)
            {
                throw new Exception("Error parsing xml.", pException);
            }

        }

        /// <summary>
        /// Compares types by equality, so only these five exact GeoDataTypes count as geometry;
        /// types derived from them do not match.
        /// </summary>
        private bool IsGeometryColumn(Type pColType) {
            bool isGeomColType;
            if (pColType == typeof(DordeZa.Data.GeoDataTypes.Point) || pColType == typeof(DordeZa.Data.GeoDataTypes.MultiPoint) ||
                pColType == typeof(DordeZa.Data.GeoDataTypes.Polyline) || pColType == typeof(DordeZa.Data.GeoDataTypes.Polygon) ||
                pColType == typeof(DordeZa.Data.GeoDataTypes.MultiPatch))
            {
                isGeomColType = true;
            }
            else {
                isGeomColType = false;
            }
            return isGeomColType;
        }
        /// <summary>
        /// Initializes the instance's constructor parameters.
        /// </summary>
        private void InitClass()
        {
            // Defaults used by the parameterless constructor, and by the deserialization
            // constructor when no schema string was serialized.
            DataSetName = "GeoDataSet";
            Prefix = "";
            Namespace = "http://tempuri.org/GeoDataSet.xsd";            
            Locale = new System.Globalization.CultureInfo("en-US");
            CaseSensitive = false;
            EnforceConstraints = true;
        }

        /// <summary>
        /// Clones the source table's structure. With a spatial reference, it wraps the clone in a
        /// new feature class, registers it in FeatureClasses and records the names to skip. Without
        /// one, the plain clone goes into Tables. Rows are then copied by column ordinal, which
        /// relies on the clone keeping the source's column order.
        /// </summary>
        private void CopyTable(DataTable pDT, SpatialReference pSR, double gridSize, List<string> processedTbls)
        {
            DataTable pDT_New = null;
            int i;
            GeoDataFeatureClass pFC = null;
            int j;
            DataRow pNewDR, pDR;
            string tmpTxt;
            int colCount;

            pDT_New = pDT.Clone();

            if (pSR != null)
            {
                pFC = new GeoDataFeatureClass(pDT_New, pSR, gridSize);
                this.FeatureClasses.Add(pFC);
                // Both the table name and its spatial-index name go into processedTbls, so
                // ReadXml's second pass skips both.
                processedTbls.Add(pFC.TableName);

                //Need to keep track of the gdb's spatial index table. That needs to be ignored too                
                tmpTxt = GetSpatialIndexName(pFC.TableName);
                processedTbls.Add(tmpTxt);
                // From here on, rows are loaded into the feature class itself, which is a
                // DataTable, rather than into the bare clone it was built from.
                pDT_New = pFC;
            }
            else {
                this.Tables.Add(pDT_New);
            }

            colCount = pDT_New.Columns.Count;

            // BeginLoadData suspends notifications, index maintenance and constraints during the
            // copy. EndLoadData restores them and checks constraints, so a violation surfaces
            // there.
            pDT_New.BeginLoadData();
            for (j = 0; j < pDT.Rows.Count; j++)
            {
                pNewDR = pDT_New.NewRow();
                pDR = pDT.Rows[j];

                for (i = 0; i < colCount; i++)
                {
                    pNewDR[i] = pDR[i];
                 }
                pDT_New.Rows.Add(pNewDR);
            }
            pDT_New.EndLoadData();
            // Copied rows become Unchanged instead of Added.
            pDT_New.AcceptChanges();       
    
        }

        /// <summary>
        /// This event handler is called anytime the DataTable Collection is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SchemaChanged(object sender, CollectionChangeEventArgs e)
        {
            // Only removals from Tables or Relations trigger InitVars; additions and refreshes are
            // ignored.
            if (e.Action == CollectionChangeAction.Remove)
            {
                InitVars();
            }
        }
    }

}
