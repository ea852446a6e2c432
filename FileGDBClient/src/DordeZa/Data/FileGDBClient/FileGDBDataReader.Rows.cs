namespace DordeZa.Data.FileGDBClient
{
 using System;
 using System.Data;
 using DordeZa.Data.GeoDataTypes;

// Summary:
//     Opens the table of the current select statement, steps through its rows and edits its
//     schema.
public partial class FileGDBDataReader
  {

//// Summary:
////     Advances the reader to the next row that passes the where clause and the spatial
////     filter.
public override unsafe bool Read()
{
    if (m_pCursor == null)
    {
        return false;
    }
    while (true)
    {
        if (m_pRow != null)
        {
            FileGDBGlue.DestroyRow(m_pRow);
            m_pRow = null;
        }
        FileGDBAPI.Row* pRow;
        if (FileGDBGlue.Check(m_pCursor->Next(out pRow)) != 0 || pRow == null)
        {
            return false;
        }
        m_pRow = pRow;
        if (MatchesSpatialFilter(pRow))
        {
            SetupManagedRow();
            m_currentRow++;
            return true;
        }
    }
}

//// Summary:
////     True when the current select returns at least one row; the rows are counted by a
////     search of their own, so the reader's position does not move.
public override unsafe bool HasRows
{
    get
    {
        if (m_pTable == null)
        {
            return false;
        }
        FileGDBAPI.EnumRows* pCursor = Search();
        try
        {
            FileGDBAPI.Row* pRow;
            while (FileGDBGlue.Check(pCursor->Next(out pRow)) == 0 && pRow != null)
            {
                bool matches = MatchesSpatialFilter(pRow);
                FileGDBGlue.DestroyRow(pRow);
                if (matches)
                {
                    return true;
                }
            }
            return false;
        }
        finally
        {
            FileGDBGlue.ReleaseCursor(pCursor);
        }
    }
}

//// Summary:
////     The number of rows in the table of the current result.
public virtual unsafe long RowCount
{
    get
    {
        if (this.m_pTable == null)
        {
            throw new Exception();
        }
        int rowCount;
        FileGDBGlue.Check(m_pTable->GetRowCount(out rowCount));
        return rowCount;
    }
}

//// Summary:
////     One row for each column: name, ordinal, size, type and the key and null flags the
////     command builder and the data adapter read. Empty before a table is open.
public override DataTable GetSchemaTable()
{
    DataTable schema = new DataTable("SchemaTable");
    schema.Columns.Add("ColumnName", typeof(string));
    schema.Columns.Add("ColumnOrdinal", typeof(int));
    schema.Columns.Add("ColumnSize", typeof(int));
    schema.Columns.Add("NumericPrecision", typeof(short));
    schema.Columns.Add("NumericScale", typeof(short));
    schema.Columns.Add("DataType", typeof(Type));
    schema.Columns.Add("AllowDBNull", typeof(bool));
    schema.Columns.Add("IsReadOnly", typeof(bool));
    schema.Columns.Add("IsUnique", typeof(bool));
    schema.Columns.Add("IsRowVersion", typeof(bool));
    schema.Columns.Add("IsKey", typeof(bool));
    schema.Columns.Add("IsAutoIncrement", typeof(bool));
    schema.Columns.Add("IsLong", typeof(bool));
    for (int i = 0; m_names != null && i < m_fieldCount; i++)
    {
        Proxies.Field field = GdbInterop.GetField(m_pDETable, m_names[i]);
        bool isOID = field.Type == Proxies.esriFieldType.esriFieldTypeOID;
        schema.Rows.Add(m_names[i], i, m_sizes[i], (short)field.Precision, (short)field.Scale, m_types[i],
            field.IsNullable && !isOID, isOID, isOID, false, isOID, isOID,
            m_types[i] == typeof(GeoDataBinary) || typeof(IGeometry).IsAssignableFrom(m_types[i]));
    }
    return schema;
}

public GeoDataString GetFileGDBString(int i)
{
    return (GeoDataString)m_cols[i];
}

public GeoDataBinary GetFileGDBBinary(int i)
{
    return (GeoDataBinary)m_cols[i];
}

public virtual unsafe void AddField(Proxies.Field field)
{
    FileGDBGlue.Check(OpenTable()->AddField(GdbInterop.ToXml(field, typeof(Proxies.Field), "Field")));
}

//// Summary:
////     Replaces the definition of the field with the same name.
public virtual unsafe void AlterField(Proxies.Field field)
{
    FileGDBGlue.Check(OpenTable()->AlterField(GdbInterop.ToXml(field, typeof(Proxies.Field), "Field")));
}

public virtual unsafe void DeleteField(string fieldName)
{
    FileGDBGlue.Check(OpenTable()->DeleteField(fieldName));
}

public virtual unsafe void AddIndex(Proxies.Index index)
{
    FileGDBGlue.Check(OpenTable()->AddIndex(GdbInterop.ToXml(index, typeof(Proxies.Index), "Index")));
}

//// Summary:
////     Makes the field the subtype field of the table, with the subtype as its first one.
public virtual unsafe void EnableSubtypes(string subtypeFieldName, Proxies.Subtype subtype)
{
    FileGDBGlue.Check(OpenTable()->EnableSubtypes(subtypeFieldName, GdbInterop.ToXml(subtype, typeof(Proxies.Subtype), "Subtype")));
}

private unsafe FileGDBAPI.Table* OpenTable()
{
    if (this.m_pTable == null)
    {
        throw new Exception();
    }
    return m_pTable;
}

//// Summary:
////     Opens the table of the current select statement, works out its columns and starts the
////     search with the where clause and the spatial filter of the command's parameters.
private unsafe void SetupReaderState()
{
    FileGDBConnection pConn = m_pConnection as FileGDBConnection;
    FileGDBAPI.Geodatabase* pGDB = (FileGDBAPI.Geodatabase*)pConn.GetWorkspacePtr().ToPointer();
    if (m_pCursor != null)
    {
        FileGDBGlue.ReleaseCursor(m_pCursor);
        m_pCursor = null;
    }
    if (m_pTable != null)
    {
        FileGDBGlue.ReleaseTable(pGDB, m_pTable);
        m_pTable = null;
    }
    string tableName = m_pSQLParser.GetTables(StatementType.Select, m_currentResult);
    string columns = m_pSQLParser.GetColumns(StatementType.Select, m_currentResult);
    string where = m_pSQLParser.GetWhereClause(StatementType.Select, m_currentResult);
    m_pTable = FileGDBGlue.OpenTable(pGDB, tableName);

    m_pDETable = GdbInterop.GetDETable(m_pTable);
    m_pDEFC = m_pDETable as Proxies.DEFeatureClass;
    m_oidFieldName = m_pDETable.OIDFieldName;
    m_gidFieldName = m_pDETable.GlobalIDFieldName;
    m_shapeFieldName = m_pDEFC == null ? null : m_pDEFC.ShapeFieldName;
    m_sr = m_pDEFC == null ? null : m_pDEFC.SpatialReference;
    if (m_sr == null && m_shapeFieldName != null)
    {
        m_sr = GdbInterop.GetField(m_pDETable, m_shapeFieldName).GeometryDef.SpatialReference;
    }

    // "*" takes every field in definition order; otherwise the listed ones, spelled as defined.
    System.Collections.Generic.List<Proxies.Field> fields = new System.Collections.Generic.List<Proxies.Field>();
    string subFields = "*";
    if (columns.Trim() == "*")
    {
        fields.AddRange(m_pDETable.Fields.FieldArray);
    }
    else
    {
        subFields = columns;
        foreach (string column in columns.Split(','))
        {
            Proxies.Field field = GdbInterop.GetField(m_pDETable, column.Trim());
            if (field != null)
            {
                fields.Add(field);
            }
        }
        if (m_shapeFieldName != null && GdbInterop.GetField(m_pDETable, m_shapeFieldName) != null)
        {
            subFields = subFields + "," + m_shapeFieldName;
        }
    }
    m_fieldCount = fields.Count;
    m_names = new string[m_fieldCount];
    m_types = new Type[m_fieldCount];
    m_sizes = new int[m_fieldCount];
    m_cols = new object[m_fieldCount];
    for (int i = 0; i < m_fieldCount; i++)
    {
        m_names[i] = fields[i].Name;
        m_types[i] = FileGDBGlue.GetFieldType(fields[i]);
        m_sizes[i] = fields[i].Length;
    }
    FileGDBCommand.GetFilterFromParameters(subFields, where, m_pParameters, ref m_queryFilter);
    m_queryFilter.ShapeField = m_shapeFieldName;
    m_pCursor = Search();
}

//// Summary:
////     Searches the table with the filter: with a query geometry, first by its envelope (all
////     rows for Disjoint, which the envelope cannot narrow).
private unsafe FileGDBAPI.EnumRows* Search()
{
    FileGDBAPI.EnumRows* pCursor;
    IGeometry queryGeometry = m_queryFilter.QueryGeometry as IGeometry;
    if (queryGeometry != null && m_queryFilter.SpatialRel != SpatialRelType.SpatialRelDisjoint)
    {
        FileGDBAPI.Envelope envelope = new FileGDBAPI.Envelope();
        queryGeometry.GetExtent(&envelope.XMin, &envelope.YMin, &envelope.XMax, &envelope.YMax);
        FileGDBGlue.Check(m_pTable->Search(m_queryFilter.SubFields, m_queryFilter.WhereClause, envelope, true, out pCursor));
    }
    else
    {
        FileGDBGlue.Check(m_pTable->Search(m_queryFilter.SubFields, m_queryFilter.WhereClause, true, out pCursor));
    }
    return pCursor;
}

//// Summary:
////     Tests the row's shape against the query geometry by the filter's relation; the envelope
////     relations are settled by the search itself.
private unsafe bool MatchesSpatialFilter(FileGDBAPI.Row* pRow)
{
    ISpatialOperator query = m_queryFilter.QueryGeometry;
    if (query == null)
    {
        return true;
    }
    byte[] shape;
    FileGDBGlue.Check(pRow->GetGeometry(out shape));
    IGeometry geometry = FileGDBGlue.ShapeToGeometry(shape, m_sr);
    if (geometry == null)
    {
        return false;
    }
    switch (m_queryFilter.SpatialRel)
    {
        case SpatialRelType.SpatialRelIntersects: return query.Intersects(geometry);
        case SpatialRelType.SpatialRelTouches: return query.Touches(geometry);
        case SpatialRelType.SpatialRelOverlaps: return query.Overlaps(geometry);
        case SpatialRelType.SpatialRelCrosses: return query.Crosses(geometry);
        case SpatialRelType.SpatialRelWithin: return query.Within(geometry);
        case SpatialRelType.SpatialRelContains: return query.Contains(geometry);
        case SpatialRelType.SpatialRelDisjoint: return query.Disjoint(geometry);
        default: return true;
    }
}

private Proxies.DETable m_pDETable;
  }
}
