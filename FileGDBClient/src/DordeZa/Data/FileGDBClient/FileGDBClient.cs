using System;
using System.Text;
using System.Security;
using System.Reflection;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using DordeZa.Data.GeoDataClient;
using GeoDataType = DordeZa.Data.GeoDataType;
using DordeZa.Data.GeoDataTypes;

namespace DordeZa.Data.FileGDBClient
{
/// <summary>
/// Represents a FileGDB error.
/// </summary>
public sealed class FileGDBError 
{
    /// <summary>
    /// Message stays null and ErrorCode stays 0 until Init is called.
    /// </summary>
    public FileGDBError() {}
    
    /// <summary>
    /// Helper method to populate an error.
    /// </summary>
    /// <param name="hr">The error code.</param>
    /// <param name="desc">An error description.</param>
    public void Init (int hr, string desc) 
    {
     // Init overwrites both fields, so the same instance can be refilled.
     this.m_pMessage = desc;
     this.m_errorCode = hr;
    } 

    /// <summary>
    /// Gets the full text of the error.
    /// </summary>
    public string Message  
    {
     get 
     {
         return this.m_pMessage;
     }
    } 
    
    /// <summary>
    /// Gets the numeric error code that was returned by the  FileGDB provider.
    /// </summary>
    public int ErrorCode 
    {
        get 
        {
         return this.m_errorCode;
        }
    } 
    
    // private members
    private string m_pMessage;
    private int m_errorCode;    
} // FileGDBError

/// <summary>
/// Represents a collection of FileGDB errors.
/// </summary>
public sealed class FileGDBErrorCollection : System.Collections.ICollection 
{
    internal FileGDBErrorCollection() {
        this.m_pArray = new ArrayList();
    }

    /// <summary>
    /// Gets the number of errors in the collection.
    /// </summary>
    public int Count 
    {
        get 
        {
         return this.m_pArray.Count;
        }
    } 
    
    /// <summary>
    /// Gets the FileGDBError at the specified index.
    /// </summary>
    /// <param name="index">The index value.</param>
    /// <returns>A FileGDBError.</returns>
    public FileGDBError this [ int index ] 
    {
        get 
        {
            object item = this.m_pArray[index];
            // m_pArray is public and may hold other objects. Such items come back as null, and an
            // out-of-range index throws from ArrayList.
            return item as FileGDBError;
            
        }
        set 
        {
            this.m_pArray[index] = value;
        }
    } 
    
    /// <summary>
    /// Copies the elements of the <see cref="FileGDBErrorCollection"/> to an array, starting at a specified index within the array.
    /// </summary>
    /// <param name="array">An array of type Object that specifies the destination of the elements copied from  FileGDBErrorCollection.</param>
    /// <param name="index">An integer value that specifies the index of the array at which to  add the copied elements from FileGDBErrorCollection</param>
    public void CopyTo(Array array, int index)
    {
        this.m_pArray.CopyTo(array, index);
    }

    /// <summary>
    /// Compares two objects of this type.
    /// </summary>
    /// <param name="objA">The first object to compare.</param>
    /// <param name="objB">The second object to compare.</param>
    public static bool Equals(object objA, object objB) 
    {
     // A null on either side gives false, even when both sides are null.
     if (objA == null)
     {
      return false;
     }
     else if (objB == null)
     {
      return false;
     }

     FileGDBErrorCollection pErrorA = objA as FileGDBErrorCollection;
     if (pErrorA == null)
     {
      return false;
     }

     FileGDBErrorCollection pErrorB = objB as FileGDBErrorCollection;
     if (pErrorB == null)
     {
      return false;
     }
     // ArrayList does not override Equals, so two collections are equal only when they share the
     // same list instance.
     return pErrorA.m_pArray.Equals(pErrorB.m_pArray);
    }

    /// <summary>
    /// Returns a <B>true</B> or <b>false</b> value that indicates whether this instance is equal to a specified object. 
    /// </summary>
    /// <param name="obj">The object to evaluate.</param>
    public override bool Equals(object obj) 
    {
     return FileGDBErrorCollection.Equals(this, obj);
    }

    /// <summary>
    /// Returns the hash code for this collection.
    /// </summary>
    public override int GetHashCode() 
    {
        // This hashes the list reference, which stays consistent with the reference equality used
        // in Equals.
        return this.m_pArray.GetHashCode();
    }
    /// <summary>
    ///  Gets a <see cref="System.Collections.IEnumerator"/> object that can iterate the <see cref="FileGDBErrorCollection"/>.
    /// </summary>
    /// <returns>A <see cref="System.Collections.IEnumerator"/> object.</returns>
    public IEnumerator GetEnumerator()
    {
        return this.m_pArray.GetEnumerator();
    }

    /// <summary>
    /// Gets a value indicating whether access to the ICollection is synchronized (thread
    /// safe). 
    /// </summary>
    public bool IsSynchronized 
    {
     get 
     {
         return this.m_pArray.IsSynchronized;
     }
    } 
    
    /// <summary>
    /// Gets an object that can be used to synchronize the ICollection. 
    /// </summary>
    public object SyncRoot 
    {
        get 
        {
         return this.m_pArray.SyncRoot;
        }
    }


    public ArrayList m_pArray;
}	// FileGDBErrorCollection
		
/// <summary>
/// 表示 FileGDB 提供程序的异常。
/// </summary>
public sealed class FileGDBException : System.SystemException
{
    /// <summary>
    /// 获取错误消息。
    /// </summary>
    public override string Message 
    {
     get 
     {
         // This returns the stored field instead of the base Exception message.
         return this.m_pMessage;
     }		
    }

    /// <summary>
    /// 获取数字错误码。
    /// </summary>
    public int ErrorCode 
    {
        get 
        {
            return this.m_errorCode;
        }
    }

    /// <summary>
    /// 获取 FileGDB 错误集合。
    /// </summary>
    public FileGDBErrorCollection Errors 
    {
        get 
        {
            return this.m_errors;
        }
    }
        
    /// <summary>
    /// Builds the exception from an error code and its text; Errors holds the one FileGDBError.
    /// </summary>
    internal FileGDBException(int hr, string desc)
    {
        FileGDBError error = new FileGDBError();
        error.Init(hr, desc);
        this.m_errors = new FileGDBErrorCollection();
        this.m_errors.m_pArray.Add(error);
        this.m_errorCode = hr;
        this.m_pMessage = desc;
        this.HResult = hr;
    }

    // private members
    private FileGDBErrorCollection m_errors;
    private int m_errorCode;
    private string m_pMessage;
} // FileGDBException

/// <summary>
/// Event data for FileGDBDataAdapter.RowUpdating.
/// </summary>
public sealed class FileGDBRowUpdatingEventArgs : RowUpdatingEventArgs
{
    public FileGDBRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        : base(row, command, statementType, tableMapping) {}
}

/// <summary>
/// Event data for FileGDBDataAdapter.RowUpdated.
/// </summary>
public sealed class FileGDBRowUpdatedEventArgs : RowUpdatedEventArgs
{
    public FileGDBRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        : base(row, command, statementType, tableMapping) {}
}

public delegate void FileGDBRowUpdatingEventHandler(object sender, FileGDBRowUpdatingEventArgs e);

public delegate void FileGDBRowUpdatedEventHandler(object sender, FileGDBRowUpdatedEventArgs e);

/// <summary>
/// Represents a FileGDB informational message.
/// </summary>
public sealed class FileGDBInfoMessageEventArgs : System.EventArgs
{
        /// <summary>
        /// Both constructors are private, so only code inside this class can create instances.
        /// </summary>
        private FileGDBInfoMessageEventArgs (int code, string pMessage, string pSource) 
        {
         this.m_code = code;
         this.m_pMessage = pMessage;
         this.m_pSource = pSource;
        }


        private FileGDBInfoMessageEventArgs () {} 

        public int Code 
        {
         get 
         {
             return this.m_code;
         }
        } 
        
        public string Message 
        {
         get 
         {
             return this.m_pMessage;
         }
        } 
        
        public string Source 
        {
         get 
         {
             return this.m_pSource;
         }
        } 
        
        private int m_code;
        private string m_pMessage;
        private string m_pSource;  
        


        /// <summary>
        /// Represents the method that handles a FileGDB informational message.
        /// </summary>
        [Serializable]
        public delegate void FileGDBInfoMessageEventHandler(object sender, FileGDBInfoMessageEventArgs e); 
} // FileGDBInfoMessageEventArgs


/// <summary>
/// Automatically generates single-table commands used to reconcile changes made to a DataSet with the associated data source.
/// </summary>
public sealed class FileGDBCommandBuilder : System.Data.Common.DbCommandBuilder 
{
	private FileGDBDataAdapter m_pDataAdapter;
    private string m_pPrefix;
    private string m_pSuffix;
	private System.Data.Common.DbConnection  m_pConnection;
	private System.Data.DataTable m_pSchemaTable;
	private System.Data.DataTable m_pSourceTable;
	private System.Data.DataColumnCollection  m_pSourceColumns;

	private string m_pSourceTableName;
	private string m_pOIDColumnName;
	private bool   m_buildCommands = false;
    
    public FileGDBCommandBuilder(FileGDBDataAdapter pDataAdapter) 
    {
        this.m_pDataAdapter = pDataAdapter;
        this.m_buildCommands = false;

        // The flag becomes true only after both handlers are attached. If attaching throws, for
        // example on a null adapter, the base is disposed before the exception propagates.
        bool attached = false;
        try
        {
            this.m_pDataAdapter.RowUpdated += new FileGDBRowUpdatedEventHandler (this.RowUpdatedHandler);
            this.m_pDataAdapter.RowUpdating += new FileGDBRowUpdatingEventHandler (this.RowUpdatingHandler);
            attached = true;
        }
        finally
        {
            if (!attached)
            {
                base.Dispose(true);
            }
        }
    }
    
    /// <summary>
    /// This leaves DataAdapter null. It must be set before any Get*Command call, or BuildCommands
    /// throws.
    /// </summary>
    public FileGDBCommandBuilder () {}

    /// <summary>
    /// Gets or sets a FileGDBDataAdapter object for which SQL statements are automatically
    /// generated.
    /// </summary>
    public FileGDBDataAdapter DataAdapter 
    {
        get 
        {
            return this.m_pDataAdapter;
        }

        set 
        {
            this.m_pDataAdapter = value;
        }
    }
    /// <summary>
    /// Gets or sets the beginning character or characters to use when specifying  a database object name (table or column name) that contains a character that  requires quotation.
    /// </summary>
    public override string QuotePrefix 
    {
        get 
        {
            return this.m_pPrefix;
        }

        set 
        {
            this.m_pPrefix = value;
        }
    }

    /// <summary>
    /// Gets or sets the ending character or characters to use when specifying  a database object name (table or column name) that contains a character that  requires quotation.
    /// </summary>
    public override string QuoteSuffix 
    {
        get 
        {
            return this.m_pSuffix;
        }

        set 
        {
            this.m_pSuffix = value;
        }
    }

    protected sealed override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType sType, [MarshalAs(UnmanagedType.U1)] bool whereClause) 
    {
     throw new Exception("Not impl");
    }

    protected sealed override string GetParameterName(string parameterName) 
    {
     throw new Exception("Not impl");
    }

    protected sealed override string GetParameterName(int index) 
    {
     throw new Exception("Not impl");
    }

    protected sealed override string GetParameterPlaceholder(int index) 
    {
     throw new Exception("Not impl");
    }

    protected sealed override void SetRowUpdatingHandler(DbDataAdapter adapter) 
    {
     throw new Exception("Not impl");
    }

    public static void DeriveParameters(FileGDBCommand pCommand) 
    { 
    }

    public FileGDBCommand GetDeleteCommand() 
    { 
        StringBuilder deleteSB = null;
        FileGDBCommand deleteCommand = null;

	    // Commands are built lazily, once. If BuildCommands throws, the flag stays false and the
	    // next call tries again.
	    if (this.m_buildCommands == false)
	    {
		    this.BuildCommands();
		    this.m_buildCommands = true;
	    }

	    // build the DELETE statement.
	    deleteSB = new StringBuilder("DELETE ");
	    deleteSB.Append(this.m_pOIDColumnName);
	    deleteSB.Append("=");
	    deleteSB.Append("@OIDParameter ");
	    deleteSB.Append("FROM ");
	    deleteSB.Append(this.m_pSourceTableName);
	    deleteSB.Append(";");	// terminate the delete command

	    deleteCommand = new  FileGDBCommand (deleteSB.ToString(), this.m_pConnection);
	    this.SetOIDParameter (deleteCommand);

	    return deleteCommand;
    }

    public FileGDBCommand GetInsertCommand() 
    {       
     StringBuilder pBuffer = new StringBuilder("INSERT INTO ");
     int i;
	 int maxLength;
     int numProps;
       StringBuilder valuesSB;
	 StringBuilder paramSB;
	 DataColumn column = null;
	 String paramName = null;
     string columnName = null;
     Type FGDBType = null;
     Enum parameterType = null;
       
       FileGDBCommand pComm = null;
       GeoDataParameter FGDBParameter = null;
       IDataParameterCollection pParameters = null; 
            
       if (this.m_buildCommands == false)
       {
            this.BuildCommands();
            this.m_buildCommands = true;
        }

       pComm = new FileGDBCommand ();
       pComm.Connection = this.m_pConnection;
       pParameters = pComm.Parameters;

       pBuffer.Append(this.m_pSourceTableName);
       pBuffer.Append(" (");

	   numProps = this.m_pSourceColumns.Count;

	   valuesSB = new StringBuilder (); 
	   paramSB =  new StringBuilder();
	    

	   // for each property in the provided schema, create a parameter for it.
	   // this parameter will only be used on the insert command.
	   for (i = 0; i < numProps; i++)
	   {
		     column = this.m_pSourceColumns[i];
	         if (column.AutoIncrement)
	         {
	            // fgdb automatically increments AutoIncrement columns           
	            continue;
	         }

		     columnName = column.ColumnName;

		      // build the INSERT INTO <table> (<col1>, <col2>, ...)
		      // part of the sql. Note that there is no comma after
		     // the last column / property

		    // only need commas in between items, not after the last one.
		    if (pParameters.Count > 0)
		    {
		         pBuffer.Append(",");
		         valuesSB.Append(",");
		    }

		     pBuffer.Append(columnName);

		     // build an unique parameter marker for each column / property 
		    paramSB.Append("Parameter");
		    // The suffix is the column's position in m_pSourceColumns, counting skipped
		    // auto-increment columns. Columns OBJECTID (auto), NAME and SHAPE give Parameter1 and
		    // Parameter2, so the names stay unique.
		    paramSB.Append(Convert.ToString(i));
		    paramName = paramSB.ToString();
		    valuesSB.Append(paramName);

            // create a FileGDBParameter for this sql parameter. That means 
		    // mapping logic / property type information to FileGDB types.
		    FGDBType = column.DataType;
            parameterType = GetFileGDBType (FGDBType);

            // DataColumn.MaxLength is -1 unless set. BuildCommands sets it only for String
            // columns, so every other parameter gets -1.
            maxLength = column.MaxLength;
				
		    // Casting the Enum to GeoDataType unboxes it. A column type that GetFileGDBType does
		    // not map yields null, and that throws here.
		    FGDBParameter = new GeoDataParameter (paramName, (GeoDataType)parameterType, maxLength);

            FGDBParameter.SourceColumn = columnName;

		    pParameters.Add (FGDBParameter);

		    // erase the param bits so we don't accidentally reuse it.
		    paramSB.Remove(0, paramSB.Length);
	    }

       pBuffer.Append(") ");

       pBuffer.Append (" VALUES ( ");
       pBuffer.Append(valuesSB);
       pBuffer.Append(");");

       pComm.CommandText = pBuffer.ToString();
    
       return pComm;
    }

    public FileGDBCommand GetUpdateCommand() 
    {       
         StringBuilder pBuffer;
         int columnCount;
         StringBuilder paramSB;
         FileGDBCommand pComm = null;
         DataColumn column = null;
        string currentColumn = null;
        string paramWMarks = null;
        Type FGDBType = null;
        Enum parameterType = null;
        int i;
        int maxLength;
        GeoDataParameter FGDBParameter = null; 
        IDataParameterCollection pParameters = null;

        if (this.m_buildCommands == false)
        {
            this.BuildCommands();
            this.m_buildCommands = true;
        }

        pComm = new FileGDBCommand();
        pComm.Connection = this.m_pConnection;
        pParameters = pComm.Parameters;
		
		pBuffer = new StringBuilder("UPDATE ");
		pBuffer.Append (this.m_pSourceTableName);
		pBuffer.Append (" SET ");
		
		
		columnCount = this.m_pSourceColumns.Count;
		
		paramSB = new StringBuilder ();
		
		/**
		 * loop through thecolumns and update them with the parameters.
		 * the next scope intializes the FileGDBParameter for the update command
		 * and it maps it to the columns
		 */
		for (i = 0; i < columnCount; i ++)
		{
			column = this.m_pSourceColumns[i];
			if (column.AutoIncrement)
			{
				continue;
			}
			currentColumn = column.ColumnName;
			if (pParameters.Count > 0)
			{
				pBuffer.Append (", ");
			}
			pBuffer.Append(currentColumn);
			pBuffer.Append(" = ");
			
			
			paramSB.Append("Parameter");
			if (i > 0)
			{
				paramSB.Append (Convert.ToString (i));
			}
			paramWMarks = paramSB.ToString ();

			// For the first column (i == 0) the index is left off. Columns 0, 2 and 3 give
			// "Parameter", "Parameter2" and "Parameter3", which differ from the insert names
			// "Parameter0"... for the same columns.
			pBuffer.Append(paramWMarks);
            FGDBType = column.DataType;
            parameterType = GetFileGDBType (FGDBType);
            maxLength = column.MaxLength;

            FGDBParameter = new GeoDataParameter (paramWMarks, (GeoDataType)parameterType, maxLength);

            FGDBParameter.SourceColumn = currentColumn;

			pParameters.Add (FGDBParameter);
			
			/** erase the param bits so we can reuse them **/
			paramSB.Remove(0, paramSB.Length);
		}
        
		pBuffer.Append(" WHERE ");
		pBuffer.Append(this.m_pOIDColumnName);
		pBuffer.Append("=");

		pBuffer.Append("@OIDParameter;");

		// The OID parameter is added after all column parameters, so it is always last in the
		// collection.
		this.SetOIDParameter (pComm);

		pComm.CommandText = pBuffer.ToString();

        return pComm;
    }

    public sealed override void RefreshSchema() 
    {
        this.BuildCommands();
        this.m_buildCommands = true;
    }

    public static void AddCurrentValuesToParameters (IDbCommand pCmd, DataRow pDRow, DataColumnMappingCollection pDCM, StatementType sType)
    {
        IEnumerable enumeration;
        int mappingIndex;
        IDbDataParameter pIDP;
        DataColumnMapping pMapping;
        object resultObject;
        IDataParameterCollection pParameters = null;

        enumeration = null;
        IEnumerator enumerator = null;
        pIDP = null;
        string dataSetCol;
        pMapping = null;
        resultObject = null;

        pParameters = pCmd.Parameters;
        enumeration = pParameters;
        enumerator = enumeration.GetEnumerator();
        enumerator.Reset();
                        
        // mappingIndex is set to -1 only once, before the loop. When pDCM is null it stays -1, so each
        // parameter's SourceColumn is used directly as the DataSet column name.
        mappingIndex = -1;
                
        while ( enumerator.MoveNext() ) 
        {
            pIDP = enumerator.Current as IDbDataParameter;

            dataSetCol = pIDP.SourceColumn;
            
            if (pDCM != null)
            {
                mappingIndex = pDCM.IndexOf (dataSetCol);
            }

            if (mappingIndex >= 0)
            {
                pMapping = pDCM[mappingIndex];
                dataSetCol = pMapping.DataSetColumn;
            }
            
    
            // A deleted DataRow has no Current version, and reading it throws in ADO.NET. So a
            // delete takes the Original version, and insert and update take Current.
            if (sType == StatementType.Delete)
            {
                resultObject = pDRow[dataSetCol, DataRowVersion.Original];
            }
            else
            {
                resultObject = pDRow[dataSetCol, DataRowVersion.Current];
            }

            pIDP.Value = resultObject;
        }
    }
        
    /// <summary>
    /// This function will inspect the open datareader to gain  information about the columns in the datareader from the property 
    /// names to determine not only column / property mapping, but SQL Parameters as well.
    /// </summary>
    private void BuildCommands() 
    {
        DataRowCollection schemaRows;
        DataRow schemaRow;
		IDbCommand selectCommand = null;
	string colName = null;
	int columnSize;    

        IDataReader reader = null;
	string colNamePropName = null;
	string colSizePropName = null;
	string colOrdPropName = null;
	string dataTypePropName = null;
	string colAllowDbNullPropName = null;
	string isReadOnlyPropName = null;
	string uniquePropName = null;
	string autoIncrementPropName = null;
	int itemCount;
	int oidColumnIndex = -1;
	bool isOID;
	Type dataTypeFromProv = null;
	DataColumn column = null;
	bool allowNull;
	bool readOnly;
	bool autoIncr;
	int i;

        if (this.m_pDataAdapter == null) 
        {
            throw new Exception();
        }

        selectCommand = this.m_pDataAdapter.SelectCommand;
        this.m_pConnection = selectCommand.Connection as System.Data.Common.DbConnection;
        // The adapter's SelectCommand is run only to read the schema and table name. Its
        // connection becomes the connection of every generated command.
        reader = selectCommand.ExecuteReader();
	    // The reader must implement ITableInfo. Otherwise the "as" cast gives null and reading
	    // TableName throws.
	    ITableInfo tableInfo = reader as ITableInfo;
	    this.m_pSourceTableName = tableInfo.TableName;
		       

        colNamePropName = "ColumnName";
        colSizePropName = "ColumnSize";
	    colOrdPropName = "ColumnOrdinal";
        dataTypePropName = "DataType";
        colAllowDbNullPropName = "AllowDBNull";
        isReadOnlyPropName = "IsReadOnly";
        uniquePropName = "IsUnique";
        autoIncrementPropName = "IsAutoIncrement";
        this.m_pSchemaTable = reader.GetSchemaTable();
        reader.Close();
        // A new DataTable is built on every call, so RefreshSchema replaces the columns from any
        // earlier build.
        this.m_pSourceTable = new DataTable();
        this.m_pSourceColumns = this.m_pSourceTable.Columns;
        schemaRows = this.m_pSchemaTable.Rows;
        itemCount = schemaRows.Count;
		
        for (i = 0; i < itemCount; i ++)
        {
            schemaRow = schemaRows[i];

            colName = schemaRow [colNamePropName] as string;
            column = new DataColumn ();
            column.ColumnName = colName;

            dataTypeFromProv = schemaRow [dataTypePropName] as Type;
			
	        column.DataType = dataTypeFromProv;

	        if (column.DataType == typeof (String))
	        {
		        columnSize = Convert.ToInt32 (schemaRow [colSizePropName]);
		        column.MaxLength = columnSize;
	        }

            // Convert.ToBoolean throws on DBNull, so the schema table must hold real values in
            // these fields.
            allowNull = Convert.ToBoolean (schemaRow[colAllowDbNullPropName]);
            column.AllowDBNull = allowNull;
            readOnly = Convert.ToBoolean (schemaRow[isReadOnlyPropName]);
            column.ReadOnly = readOnly;
            autoIncr = Convert.ToBoolean (schemaRow[autoIncrementPropName]);
            column.AutoIncrement = autoIncr;
            // The column flagged IsUnique is taken as the OID column. If several are flagged, the
            // last one wins.
            isOID = Convert.ToBoolean (schemaRow[uniquePropName]);
            column.Unique = isOID;
            
            if (isOID)
            {
                this.m_pOIDColumnName = colName;
                oidColumnIndex = i;
            }            
            
            this.m_pSourceColumns.Add (column);
        }

        // Statements need an OID column for their WHERE clause, so a schema without a unique
        // column fails here.
        if (oidColumnIndex == -1)
        {
            throw new InvalidOperationException();
        }
    }
    
    /// <summary>
    /// The parameter has no value yet. AddCurrentValuesToParameters fills it through SourceColumn,
    /// which is set to the OID column name, like the column parameters.
    /// </summary>
    private void SetOIDParameter(FileGDBCommand pGeoCmd) 
    {
        IDbDataParameter workingParam = pGeoCmd.CreateParameter();
        
        workingParam.ParameterName = "@OIDParameter";
        workingParam.SourceColumn = this.m_pOIDColumnName;

     	  pGeoCmd.Parameters.Add (workingParam);
    }

    /**
     * This method takes a command, a DataRow and a mapping collection and builds an
     * equality check with a parameter for each non auto-increment column, filled
     * with the original value of the row.
     */
    private void AddNonSourceEditCheck (IDbCommand pCmd, DataRow pDRow, DataColumnMappingCollection pDCM) 
    {
        StringBuilder commandBuffer, paramBuilder;
        string currentPropName;
        int i;
        string name;
        int parameterLoc;
        string currentPropNamePlusParam;
        int numProps;
        int startPropCount;
        DataColumn currentDataCol;
        DataColumnMapping pDColMapping;
        Type FGDBType;
        GeoDataParameter pGeoDBParam;
        Enum FGDBTypeEnum;
        int sizeIfString;
        IDataParameterCollection pParameters;

        commandBuffer = null;
        paramBuilder = null;
        currentDataCol = null;
        currentPropNamePlusParam = null;
        currentPropName = null;
        name = null;
        FGDBType = null;
        pGeoDBParam = null;
        pDColMapping = null;
        FGDBTypeEnum = null;
        pParameters = pCmd.Parameters;
        commandBuffer = new StringBuilder(" "); 
        paramBuilder = new StringBuilder();
        startPropCount = this.m_pSourceColumns.Count;
        numProps = startPropCount;
        
        parameterLoc = -1;

        for (i = 0; i < numProps; i ++)
        {
            currentDataCol = this.m_pSourceColumns[i];
            if (currentDataCol.AutoIncrement)
            {
                /*** AutoIncrement columns are skipped ***/
                continue;
            }
            currentPropName = currentDataCol.ColumnName;
            name = currentPropName;
            
            commandBuffer.Append(name);
            commandBuffer.Append(" = ");
            
            paramBuilder.Append("Parameter");
            // Numbering starts at the source column count and goes up by one per
            // non-auto-increment column. With 4 columns the names are Parameter4, Parameter5 and
            // so on, so they never clash with insert or update names, which stay below 4.
            parameterLoc = startPropCount ++;
            paramBuilder.Append(Convert.ToString(parameterLoc));                
            
            currentPropNamePlusParam = paramBuilder.ToString();
            commandBuffer.Append(currentPropNamePlusParam);
            commandBuffer.Append(" AND ");
            
            FGDBType = currentDataCol.DataType;
            FGDBTypeEnum = GetFileGDBType (FGDBType);
            sizeIfString = currentDataCol.MaxLength;
            
            pGeoDBParam = new GeoDataParameter (currentPropNamePlusParam, (GeoDataType)FGDBTypeEnum, sizeIfString);
            
            /*** map the column to its DataSet column and read the original value. ***/
            parameterLoc = pDCM.IndexOf(name);
            if (parameterLoc >= 0)
            {
                pDColMapping = pDCM[parameterLoc];
                currentPropName = pDColMapping.DataSetColumn;
            }   
            
            // The check compares against the row as first loaded, so the Original version is read
            // even for updates.
            pGeoDBParam.Value = pDRow[currentPropName, DataRowVersion.Original]; 
            
            paramBuilder.Remove(0, paramBuilder.Length);
        }
        
        currentPropName = pCmd.CommandText;
        StringBuilder pBuffer = new StringBuilder(currentPropName);
        
        parameterLoc = currentPropName.IndexOf("WHERE");
        
        if (commandBuffer.Length != 0)
        {
            commandBuffer.Append(" ");
        }

        pCmd.CommandText = pBuffer.ToString();

    }


    private static Enum GetFileGDBType (Type pType) 
    {
		 Enum result;
		 int i;
       Type[] interfaces = null;

       // Matches are exact type comparisons, so subclasses of these types fall through to the
       // interface check.
       if (pType == typeof (GeoDataString) || pType == typeof (String))
       {
           result = GeoDataType.String;
	   }
	   else if (pType == typeof (Single))
	   {
	       result = GeoDataType.Float;
	   }
	   else if (pType == typeof (Double))
	   {
	       result = GeoDataType.Double;
	   }
	   else if (pType == typeof (DateTime))
	   {
	       result = GeoDataType.Date;
	   }
	   else if (pType == typeof (Int16))
	   {
	       result = GeoDataType.Int16;
	   }
	   else if (pType == typeof (Int32))
         {
	       result = GeoDataType.Int32;
	   }
	   else if (pType == typeof (GeoDataBinary))
	   {
	       result = GeoDataType.Blob;
	   }
	   else if (pType == typeof (GeoDataGuid))
	   {
	       result = GeoDataType.GUID;
	   }
	   else
	   {
		   // A type is mapped to a shape only when it implements IGeometry directly among its
		   // interfaces. Anything else returns null.
		   interfaces = pType.GetInterfaces();
		   for (i = 0; i < interfaces.Length; i ++)
		   {
			   if (interfaces[i] == typeof (IGeometry))
			   {
				   return GeoDataType.Geometry;
			   }
		   }
		   result = null;
	   }
       return result; 
    }    
	    
    private void RowUpdatedHandler(object sender, FileGDBRowUpdatedEventArgs pArg)
    {
	    }	    
	
	private void RowUpdatingHandler(object sender, FileGDBRowUpdatingEventArgs pArg)
	{
		IDbCommand pCommand = null;
		StatementType stmtType;

		DataColumnMappingCollection pMapping = null;

		DataRow row;
		DataTableMapping tblMapping = null;

		/***
		 * Retreive the FileGDBRowUpdating event args and copy out the 
		 * three parts of it. (the command, statement type, and the data row
		 ****/

		pCommand = pArg.Command;
		row = pArg.Row;
		stmtType = pArg.StatementType;
		tblMapping = pArg.TableMapping;
		// TableMapping is used without a null check, so the event args must carry one.
		pMapping = tblMapping.ColumnMappings;

        // A command is generated and filled with row values only when the adapter supplied none. A
        // supplied command keeps its own parameter values.
        if (pCommand == null)
        {
            if (stmtType == StatementType.Insert)
            {
                pCommand = this.GetInsertCommand();
            }
            else if (stmtType == StatementType.Update)
            {
                pCommand = this.GetUpdateCommand();
            }
            else
            {
                // Any statement type other than Insert or Update is treated as a delete.
                pCommand = this.GetDeleteCommand();
            }
            FileGDBCommandBuilder.AddCurrentValuesToParameters (pCommand, row, pMapping, stmtType);
        }

		/**
		 * now assign our, possibly regenerated command, to the pCommand;
		 **/
		pArg.Command = pCommand;

		/**
		 * for updates and deletes, add the check against the original values.
		 */
		if (stmtType != StatementType.Insert) 
        {
			    this.AddNonSourceEditCheck(pCommand, row, pMapping);
		}
    }
}


} // namespace DordeZa.Data.FileGDBClient

#pragma warning restore 1591
