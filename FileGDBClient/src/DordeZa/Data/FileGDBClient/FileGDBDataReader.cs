namespace DordeZa.Data.FileGDBClient
{
 using System;
 using System.Collections;
 using System.Data;
 using System.Data.Common;
 using System.Diagnostics;
 using System.Transactions;
 using DordeZa;
 using DordeZa.Data;
 using DordeZa.Data.GeoDataTypes;
 using System.Runtime.InteropServices;
 using System.Runtime.ExceptionServices;
 using System.Security.Permissions;


// Summary:
//     Reads the rows of a FileGDB database table.
public partial class FileGDBDataReader : DbDataReader, IEnumerable, ITableInfo, ITableSchemaEdit
  {
 private int m_depth;
 private bool m_isClosed;
 private int m_recordsAffected;
 private int m_fieldCount;
 private string m_oidFieldName;
 private string m_gidFieldName;
 private string m_shapeFieldName;
 private IDbConnection m_pConnection;

 private int m_currentRow;
 private IEnumerator m_ie;
 private string[] m_names;
 private Type[] m_types;
 private object[] m_cols;
 private int[] m_sizes;
 private unsafe FileGDBAPI.Row* m_pRow;
 private int m_currentResult;
 /// <summary>
 /// m_pTable and m_pCursor are native pointers owned by this reader. They are released in
 /// DisposeImpl and set to null.
 /// </summary>
 private unsafe FileGDBAPI.Table* m_pTable;
 private unsafe FileGDBAPI.EnumRows* m_pCursor;
 private SQLParser m_pSQLParser;
 private int m_sqlCount;
 private DbParameterCollection m_pParameters;
 private CommandBehavior m_behavior;
 private Proxies.DEFeatureClass m_pDEFC;
 private Proxies.SpatialReference m_sr;
 private global::Filter m_queryFilter;

// Summary:
//     The name of the table being edited.
public virtual   unsafe string TableName 
{
    get
    {
        // Every table member throws when no table is open.
        if (this.m_pTable == null)
        {
            throw new Exception();
        }

        return GdbInterop.GetDETable (this.m_pTable).Name;
    }
}

 


// Summary:
//     The Table definition of the current table in the reader.
public virtual   unsafe Proxies.DETable TableDefinition 
{
    get
    {
        if (this.m_pTable == null)
        {
            throw new Exception();
        }

        return GdbInterop.GetDETable (this.m_pTable);
    }
}

 

// Summary:
//     Set the default subtype for a table being edited.
public virtual   unsafe int DefaultSubtypeCode 
{
    set
    {
        if (this.m_pTable == null)
        {
            throw new Exception();
        }
        else
        {


            // Only a setter exists. The code is passed to the open table as given.
            FileGDBGlue.SetDefaultSubtypeCode ( this.m_pTable, value);
        }
 
     }
}

 

// Summary:
//     Disables subtypes on the table in the reader.
public virtual   unsafe  void DisableSubtypes( )
{
    if (this.m_pTable == null)
    {
        throw new Exception();
    }
    else
    {
        int iErr = FileGDBGlue.DisableSubtypes(this.m_pTable);
        // Negative codes are errors and are raised as exceptions. Zero and positive codes count as
        // success.
        if (iErr < 0)
        {
            FileGDBGlue.ThrowFileGDBError(iErr);
        }

    }
}

 

// Summary:
//     Closes the reader and releases its resources.
public override  void Close( )
{
    Debug.WriteLine("FileGDBDataReader.Close");
    // The flag is set before resources are released, so IsClosed is true even if DisposeImpl
    // throws.
    m_isClosed = true;
    DisposeImpl( );
}

 

//// Summary:
////     Advances the data reader to the next result when reading the results of
////     batch SQL statements.
////
//// Returns:
////     Returns true if there are more result sets; otherwise false.
public  override  unsafe  bool NextResult( )
{
    bool ret = false;

    // SingleResult and SchemaOnly readers never move past the first result.
    if (m_behavior == CommandBehavior.SingleResult ||
        m_behavior == CommandBehavior.SchemaOnly)
    {
        ret = false;
    }
    else
    {
        // m_currentResult is a zero-based index over the Select statements. With 3 statements, the
        // call made at index 2 returns false.
        if (m_currentResult + 1 >= m_sqlCount)
        {
            ret = false; 
        }
        else
        {
            if (m_pRow != null)
            {
                // The current row is dropped before the reader state is set up for the next
                // statement.
                m_pRow = null;
            }
            // The index is advanced before SetupReaderState is called.
            m_currentResult++;
            SetupReaderState ( );
            ret = true;
        }
    }

    return ret;
}

 

//// Summary:
////     Gets the depth of nesting for the current row.
////
//// Returns:
////     The depth of nesting for the current row.
public override   int Depth 
{
    get
    {
        return m_depth;
    }
}


//// Summary:
////     Gets a value indicating whether the data reader is closed.
////
//// Returns:
////     A Boolean indicating if the data reader is closed.
public override   bool IsClosed 
{
    get
    {
        return m_isClosed;
    }
}


//// Summary:
////     Gets the number of rows modified by a single statement.
////
//// Returns:
////     The number of rows modified by a single statement.
public override   int RecordsAffected 
{
    get
    {
        return m_recordsAffected;
    }
}

 

//// Summary:
////     Gets the value of the specified column as a Boolean.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the value of the column as a Boolean.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   bool GetBoolean(int i)
{
    return System.Convert.ToBoolean(m_cols[i]);
}

 

//// Summary:
////     Gets the 8-bit unsigned integer value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the 8-bit unsigned integer value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   byte GetByte(int i)
{
    return System.Convert.ToByte(m_cols[i]);
}

 

//// Summary:
////     Reads a stream of bytes from the specified column offset into the buffer
////     as an array, starting at the given buffer offset.
////
//// Parameters:
////   i:
////     The index of the field to find.
////
////   fieldOffset:
////     The offset into the field where the bytes will start to be read.
////
////   buffer:
////     The destination array where the bytes are written.
////
////   bufferoffset:
////     The offset into buffer where the bytes are written.
////
////   length:
////     The number of bytes to read.
////
//// Returns:
////     The actual number of bytes read. Returns 0 if the column is neither
////     binary nor string.
public override   long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
{
    int dataLength;
    long ret;
    byte[] rgb = null;
    byte[] rgbSource, rgbDest;
    char[] rgch = null;

    rgbSource = null;
    rgbDest = null;

    dataLength = 0;
    // Both branches copy from fieldOffset, a string as its UTF-16 bytes. Array.Copy throws when
    // fieldOffset plus length runs past the value or the buffer.
    if (this.m_types[i] == typeof(GeoDataBinary))
    {
        GeoDataBinary val = this.GetFileGDBBinary(i);
        rgb = val.Value;
        Array.Copy(rgb, fieldOffset, buffer, bufferoffset, length);
        dataLength = rgb.Length;

    }
    else if (this.m_types[i] == typeof(GeoDataString))
    {
        GeoDataString val = this.GetFileGDBString(i);
        rgch = val.Value.ToCharArray();
        rgbSource = System.Text.Encoding.Unicode.GetBytes(rgch);
        rgbDest = buffer;
        Array.Copy(rgbSource, fieldOffset, rgbDest, bufferoffset, length);
        // dataLength is twice val.Length. For a Length of 3 it is 6.
        dataLength = val.Length * 2;

    }
    else
    {
        return 0;
    }

    // The return value is the smaller of dataLength and length. A 10-byte value read with length 4
    // returns 4, and with length 20 it returns 10.
    if (dataLength  < length)
    {
        ret = dataLength;
    }
    else
    {
        ret = length;
    }

    return ret;

}

 

//// Summary:
////     Gets the character value of the specified column as a character.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the character value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   char GetChar(int i) 
{
    return System.Convert.ToChar(m_cols[i]);
}

 

//// Summary:
////     Reads a stream of characters from the specified column offset into the buffer
////     as an array, starting at the given buffer offset.
////
//// Parameters:
////   i:
////     The index of the field to find.
////   fieldoffset:
////     The offset into the field where the bytes will start to be read.
////   buffer:
////     The destination array where the bytes are written.
////   bufferoffset:
////     The offset into buffer where the bytes are written.
////   length:
////     The number of bytes to read.
////
//// Returns:
////     Returns the actual number of characters read.
public override   long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
{
    long ret;
    int dataLength;
    char[] actuals;
    dataLength = 0;

    if (this.m_types[i] == typeof(GeoDataString))
    {
        GeoDataString val = this.GetFileGDBString(i);
        actuals = val.Value.ToCharArray();
        Array.Copy(actuals, fieldoffset, buffer, bufferoffset, length);
        // dataLength is twice val.Length. For a Length of 5 and a length of 8, dataLength is 10
        // and the call returns 8.
        dataLength = val.Length * 2;
    }
    else
    {
        // Only GeoDataString columns yield characters. Every other type returns 0 and copies
        // nothing.
        return 0;  
    }

    if (dataLength < length)
    {
        ret = dataLength;
    }
    else
    {
        ret = length;
    }
    return ret;

}

 

//// Summary:
////     Gets the data type name of the specified column as a string.
////
//// Parameters:
////   i:
////     The zero-based column ordinal.
////
//// Returns:
////     A string representing the name of the data type at the specified index.
public override   string GetDataTypeName(int i)
{
    return m_types[i].ToString();
}

 

//// Summary:
////     Gets the date and time data value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the date and time data value of the specified field.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   DateTime GetDateTime(int i)
{
    return System.Convert.ToDateTime(m_cols[i]);
}

 

//// Summary:
////     Gets the fixed-position numeric value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the fixed-position numeric value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   decimal GetDecimal(int i)
{
    return System.Convert.ToDecimal(m_cols[i]);
}

 

//// Summary:
////     Gets the double-precision floating point number of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the double-precision floating point number of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   double GetDouble(int i)
{
    return System.Convert.ToDouble(m_cols[i]);
}

 

//// Summary:
////     Gets the System.Type that is the data type of the requested column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     The type that is the data type of the requested column.
public override   Type GetFieldType(int i)
{
    return m_types[i];
}

 

//// Summary:
////     Gets the single-precision floating point number of the specified column.
////
//// Parameters:
////   i:
////     The index of the column whose value is to be returned.
////
//// Returns:
////     The single-precision floating point number of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   float GetFloat(int i)
{
    return System.Convert.ToSingle(m_cols[i]);
}

 

//// Summary:
////     Gets the globally-unique identifier (GUID) of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the globally-unique identifier (GUID) value of the specified column.
////
//// Remarks:
////     The value is read from the string form of the column.
public override   Guid GetGuid(int i)
{
    // The value is parsed from its string form. A string the Guid constructor cannot read throws
    // FormatException.
    return new Guid(System.Convert.ToString( m_cols[i]));
}


//// Summary:
////     Gets the 16-bit signed integer value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the 16-bit signed integer value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   short GetInt16(int i)
{
    return System.Convert.ToInt16(m_cols[i]);
}

 

//// Summary:
////     Gets the 32-bit signed integer value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the 32-bit signed integer value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   int GetInt32(int i)
{
    return System.Convert.ToInt32(m_cols[i]);
}

 

//// Summary:
////     Gets the 64-bit signed integer value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the 64-bit signed integer value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override  long GetInt64(int i)
{
    return System.Convert.ToInt64(m_cols[i]);
}

 

//// Summary:
////     Gets the shape from the table in the cursor
////
//// Returns:
////     The shape, or null if the shape field holds no geometry.
public DordeZa.Data.GeoDataTypes.IGeometry GetShape( )
{
    // The shape column is found by name. The 'as' cast gives null when the value there is not an
    // IGeometry.
    int index = FindName(m_shapeFieldName);
    return m_cols[index] as IGeometry;
}

 

//// Summary:
////     Gets the OID from a table in a cursor
////
//// Returns:
////     The OID
public int GetObjectID()
{
    int index = this.FindName(this.m_oidFieldName);
    // Convert.ToInt32 throws OverflowException for values outside the int range.
    return System.Convert.ToInt32( m_cols[index]);
}

 

//// Summary:
////     Gets the name for the field to find.
////
//// Parameters:
////   i:
////     Index to find.
////
//// Returns:
////     Name of the index found.
public override   string GetName(int i)
{
    return m_names[i];
}

 

//// Summary:
////     Return the index of the named field.
////
//// Parameters:
////   name:
////     Name of the field to find.
////
//// Returns:
////     The index of the named field.
public override int GetOrdinal(string name)
{
    // An unknown name gives -1 here rather than an exception.
    return FindName(name);
}


//// Summary:
////     Gets the string value of the specified column.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the string value of the specified column.
////
//// Remarks:
////     The value is converted with System.Convert.
public override   string GetString(int i)
{
    return Convert.ToString( m_cols[i]);
}

 

//// Summary:
////     Gets the value of a column in its native format.
////
//// Parameters:
////   i:
////     The column to be retrieved.
////
//// Returns:
////     Returns the value of a column in its native format.
public override   object GetValue(int i)
{
    System.Diagnostics.Debug.WriteLine("FileGDBDataReader.GetValue");
    return m_cols[i];
}


//// Summary:
////     Populates an array of objects with the column values of the current row.
////
//// Parameters:
////   values:
////     An array of System.Object to be populated with the field values of the current
////     record.
////
//// Returns:
////     Returns the number of objects copied into the System.Array.
public override int GetValues(object[] values)
{
    // values must hold at least m_fieldCount entries, or this throws IndexOutOfRangeException.
    int i = 0;
    while(i < m_fieldCount)
    {
        values[i] = m_cols[i];
        i++;
    }

    return m_fieldCount;
}

 

//// Summary:
////     Null values are not reported by this reader.
////
//// Parameters:
////   i:
////     The column to be checked.
////
//// Returns:
////     Always false.
public override   bool IsDBNull(int i)
{
    // Because this is always false, the getters must deal with null column values themselves.
    // Convert.ToInt32 and the other numeric conversions return zero for null.
    return false;
}


//// Summary:
////     Gets a value indicating the number of fields (columns) in the row.
////
//// Returns:
////     Returns a value indicating the number of fields (columns) in the row. The
////     default is zero.
 public override   int FieldCount 
{
    get
    {

        return m_fieldCount;
    }
}

 

//// Summary:
////     This method always throws a System.NotSupportedException, which means it
////     is not supported.
////
//// Parameters:
////   i:
////     The column to be retrieved.
  public virtual   System.Data.IDataReader GetData(int i)
{
  System.Diagnostics.Debug.WriteLine("FileGDBDataReader.GetData");
  // NotSupported always throws, so the return below is never reached.
  NotSupported  ( );
    return null;
}

 

//// Summary:
////     This is the default implementation of the indexer for the data reader.
////
//// Parameters:
////   index:
////     The zero-based column ordinal.
////
//// Returns:
////     The value of the specified column
public override   object this[int index]
{
    get
    {
        return m_cols[index];
    }
}

 

//// Summary:
////     This is the default implementation of the indexer for the data reader.
////
//// Parameters:
////   name:
////     The name of the column.
////
//// Returns:
////     The value of the specified column
public override   object this[string name]
{
    get
    {
        // For an unknown name the index is -1, and indexing m_cols with it throws
        // IndexOutOfRangeException.
        int index = FindName(name);
        return m_cols[index];
    }
}


//// Summary:
////     Exposes the System.Collections.IEnumerator functionality of the reader.
////
//// Returns:
////     An object for enumerating the rows of a data reader.
public override   IEnumerator GetEnumerator( )
{
    return new DbEnumerator(this);
}

 

/// <summary>
/// If anything in the try block throws, the finally disposes the base before the exception leaves
/// the constructor. The flag is set only as the last step of the try block.
/// </summary>
internal unsafe FileGDBDataReader (CommandBehavior behavior)
{
    m_depth = 0;
    m_recordsAffected = 0;
    m_pRow = null;
    m_currentResult = 0;
    m_pTable = null;
    m_pCursor = null;
    m_pDEFC = null;
    m_sr = null;
    m_queryFilter = null;
    {
        bool construct_succeeded = false;
        try
        {
            m_pConnection = null;
            m_behavior = behavior;
            GetSchemaTable();
            construct_succeeded = true;
        }
        finally
        {
            if (!construct_succeeded)
            {
                base.Dispose(true);
            }
        }
    }
}

private void SetupSpatialParameter ( )
{
}


/// <summary>
/// With no current row, m_cols keeps whatever values it held before.
/// </summary>
private unsafe void SetupManagedRow ()
{
  if (this.m_pRow == null)
  {
      return;
  }
  for ( int i = 0; i < this.m_fieldCount; i++)
  {

      string fieldName = m_names[i];
      bool isOID = false;
      bool isShapeField = false;

      // Field names are matched without regard to case.
      if (string.Compare(fieldName, m_oidFieldName, true) == 0)
      {
          isOID = true;
      }
      if (string.Compare(fieldName, m_shapeFieldName, true) == 0)
      {
          isShapeField = true;

      }
      Type itemType = m_types[i];
      // Each value is converted by FileGDBGlue from the row, using the declared column type, the two
      // flags and m_sr.
      m_cols[i] = FileGDBGlue.GetFileGDBValue (m_pRow, itemType, fieldName, isOID, isShapeField, m_sr);
  }
 
}


 

 

private void NotSupported ( )
{
    throw new NotSupportedException();
}

 

internal unsafe FileGDBDataReader ()
{
    m_depth = 0;
    m_recordsAffected = 0;
    m_pRow = null;
    m_currentResult = 0;
    m_pTable = null;
    m_pCursor = null;
    m_pDEFC = null;
    m_sr = null;
    m_queryFilter = null;

    {
        bool construct_succeeded = false;
        try
        {
       
            m_pConnection = null;
            m_behavior = CommandBehavior.Default;
            GetSchemaTable();
            construct_succeeded = true;
        }
        finally
        {
            if (!construct_succeeded)
            {
                base.Dispose(true);
            }
        }
    }
}

private   void Destroy(  )
{
    DisposeImpl();
}

  unsafe internal System.IntPtr GetCurrentTable ( )
{
    // Returns IntPtr.Zero when no table is open. The table stays owned by this reader and the
    // pointer is no longer valid after DisposeImpl.
    return new System.IntPtr ( m_pTable);
}

 

internal   void Init(System.Data.IDbConnection pConnection, string pCommandText, DbParameterCollection pParameters)
{
    m_pConnection = pConnection;
    m_pParameters = pParameters;
    m_pSQLParser = new SQLParser (pCommandText);
    m_pSQLParser.Parse( );

    // Only Select statements count toward the results this reader can step through.
    m_sqlCount = m_pSQLParser.GetSQLCount(StatementType.Select);

    // With no Select statement, SetupReaderState is not called and the reader keeps its
    // constructed defaults.
    if (m_sqlCount == 0 )
    {
        return;
    }

    SetupReaderState();
}


  /// <summary>
  /// Releases native state in a fixed order: the row pointer, then the cursor, then the table, then
  /// the connection. Each pointer is set to null after release, so a second call from Close
  /// followed by Dispose skips what is already gone.
  /// </summary>
  unsafe internal void DisposeImpl( )
{

    // free row if any
    if (this.m_pRow != null)
    {
        this.m_pRow = null;
    }

    // free cursor if any
    if (this.m_pCursor != null)
    {
        // The cursor is closed before its enumerator is destroyed and its memory deleted.
        FileGDBGlue.CloseCursor  ( m_pCursor);

        FileGDBGlue.DestroyEnumRows  (m_pCursor);
        FileGDBGlue.Free  (m_pCursor);
        this.m_pCursor = null;
    }

    // free table if any
    if (m_pTable != null)
    {
        // The table is released only through a FileGDBConnection with a non-null workspace
        // pointer. Otherwise m_pTable stays set and the table is not closed.
        FileGDBConnection pConn = m_pConnection as FileGDBConnection;

        if (pConn is object)
        {

            IntPtr gdb = pConn.GetWorkspacePtr();

            FileGDBAPI.Geodatabase* pGDB = (FileGDBAPI.Geodatabase*)gdb.ToPointer();

            if (pGDB != null)
            {
                // The table must be closed against its geodatabase before it is destroyed and
                // deleted.
                FileGDBGlue.CloseTable(pGDB, m_pTable);
                FileGDBGlue.DestroyTable (m_pTable);
                FileGDBGlue.Free (m_pTable);
                this.m_pTable = null;
            }
        }
    }

    // This runs after the table is closed because closing the table reads the workspace pointer
    // from the connection. It fires only when the behavior equals CloseConnection.
    if (m_behavior == CommandBehavior.CloseConnection)
    {
        m_pConnection.Close();
    }

}


/// <summary>
/// The search is case-insensitive and returns the first match. It returns -1 when no name matches.
/// </summary>
internal   int FindName(string name)
{
    int ret = -1;
    int i = 0;
    while ( i < m_names.Length)
    {
        if (string.Compare( m_names[i], name, true)== 0)
        {
            ret = i;
            break;
        }
        i++;
    }

    return ret;
}

 
/// <summary>
/// With this attribute, a corrupted-state exception raised by native calls in Destroy still lets
/// the finally block below run.
/// </summary>
[ HandleProcessCorruptedStateExceptions ] 
protected override void Dispose ( [MarshalAs(UnmanagedType.U1)] bool b)
{
    if (b )
    {
        try
        {
           Destroy();
        }
        finally
        {
            // The base is disposed even if Destroy throws.
            base.Dispose(true);
        }
    }
    else
    {
        // On the finalizer path no native pointer is touched.
        base.Dispose(false);

    }
}


  }

}
