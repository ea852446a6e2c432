/*
 * Loads File Geodatabase query results into DataSets and DataTables, and writes changed rows back
 * through separate insert, update and delete commands. Each fill or schema call runs the select
 * command's reader and picks a destination table through TableMappings and the
 * MissingMappingAction and MissingSchemaAction settings. It then builds columns from the reader's
 * schema table in SetupTableColumns. A table not yet in the data set is made by
 * CreateDatasetTable, which returns a GeoDataFeatureClass for a feature class so geometry columns
 * can take its spatial reference and grid size. A connection found closed is opened by the call
 * and closed again before its normal return. Updates send rows one at a time, fill the chosen
 * command's parameters, raise RowUpdating and RowUpdated, then accept the row.
 */
using System;
using System.Data;
using System.Data.Common;
using Proxies;
using System.Drawing;
using DordeZa.Data.GeoDataTypes;

namespace DordeZa.Data.FileGDBClient
{
    [ToolboxBitmap(@"D:\BackupFromBuildHost\dotnet_stuff\Research\TorbeTo\DotNetProviders\FileGDBClient\FileGDBAdapter.bmp")]
    public class FileGDBDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Update picks among the insert, update and delete commands by row state. Fill(DataTable),
        /// CreateDatasetTable and the parameterless schema overloads read the select command from
        /// here.
        /// </summary>
        private IDbCommand m_pInsertCommand;
        private IDbCommand m_pUpdateCommand;
        private IDbCommand m_pDeleteCommand;
        private IDbCommand m_pSelectCommand;

        /// <summary>
        /// Builds a FileGDBCommand from the text and connection and makes it the select command. If
        /// that throws, the flag is still false and the partly built adapter is disposed before the
        /// exception leaves the constructor.
        /// </summary>
        public FileGDBDataAdapter(string strCommand, DbConnection conn)
        {
            bool constructed = false;
            try 
            {
                SelectCommand = new FileGDBCommand(strCommand,conn); 
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Same guarded pattern as the text constructor. Here the given command becomes the select
        /// command as it is.
        /// </summary>
        public FileGDBDataAdapter(DbCommand cmd)
        {
            bool constructed = false;
            try
            {
                SelectCommand = cmd;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Dispose(true);
                }
            }
        }

        public FileGDBDataAdapter()
        {
        }

        /// <summary>
        /// Plain backing-field properties, not linked to the base adapter's commands. Update reads
        /// these fields directly, so a command set only on the base class is not used for inserts,
        /// updates or deletes.
        /// </summary>
        public virtual IDbCommand InsertCommand
        {
            get
            {
                return m_pInsertCommand;  
            }
            set
            {
                m_pInsertCommand = value;
            }
        }

        public virtual IDbCommand UpdateCommand
        {
            get
            {
                return m_pUpdateCommand;
            }
            set
            {
                m_pUpdateCommand = value;
            }
        }

        public virtual IDbCommand DeleteCommand
        {
            get
            {
                return m_pDeleteCommand;
            }
            set
            {
                m_pDeleteCommand = value;
            }
        }

        public virtual IDbCommand SelectCommand
        {
            get
            {
                return m_pSelectCommand;
            }
            set
            {
                // The base adapter gets the command too, so its Fill(DataSet) reaches it.
                m_pSelectCommand = value;
                // A command that is not a DbCommand leaves the base adapter's select command null
                // while this class still keeps it.
                base.SelectCommand = value as DbCommand;
            }
        }

        /// <summary>
        /// Fill(DataSet) and Fill(DataSet, srcTable) come here: FillSchema builds the table (a
        /// GeoDataFeatureClass in FeatureClasses for a feature class), then Fill(DataTable) loads it.
        /// </summary>
        protected override int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable, IDbCommand command, CommandBehavior behavior)
        {
            // The table name is found again by the same mapping lookup the schema step uses. With
            // no mapping for srcTable, the data set table is expected under srcTable itself.
            FillSchema(dataSet, SchemaType.Mapped, command, srcTable, behavior);
            DataTableMapping mapping = TableMappings.Contains(srcTable) ? TableMappings[srcTable] : null;
            return Fill(dataSet.Tables[mapping != null ? mapping.DataSetTable : srcTable]);
        }

        
        public int Fill(DataSet dataSet, string srcTable) 
        {
		    return Fill(dataSet, 0, 0, srcTable);
	    }

        
        /// <summary>
        /// Loads rows from the current select command's reader into the given table. The select
        /// command must be a FileGDBCommand, since its connection is read without a null check.
        /// </summary>
        public int Fill(System.Data.DataTable dataTable) 
        {
            FileGDBCommand cmd = (m_pSelectCommand as FileGDBCommand);
			string tableName = dataTable.TableName;
            IDbConnection conn = cmd.Connection;
			bool bOpened = false;
			// A connection opened here is closed again before returning, so the caller's open or
			// closed state is kept.
			if(conn.State == ConnectionState.Closed) {	// open if not open
				conn.Open();
				bOpened = true;
			}

			string srcTableName = null;
			ITableMappingCollection tmc = TableMappings;
			MissingMappingAction mma = MissingMappingAction;
            System.Data.ITableMapping tm = null;
			// A mapping whose data-set table is this table wins; otherwise the mapping for the
			// default source table is tried.
			tm = FindByDataSetTable(tableName);
			if(tm == null) {
				tm = FindByDataSetTable(DefaultSourceTableName);
			}
			// With MissingMappingAction.Passthrough and no mapping, the load goes on with no
			// source name and no column mappings.
			if(tm == null) {
				if(mma == MissingMappingAction.Ignore) {
					if(bOpened) conn.Close();
					return 0;
				}
				else
					if(mma == MissingMappingAction.Error) {
						if(bOpened) conn.Close();
						throw new InvalidOperationException();
					}
			}
			if (tm != null) {
				srcTableName	= tm.SourceTable;	
			}
			// With no column mappings, SetupTableColumns adds columns only when
			// MissingSchemaAction asks for it; under Ignore the table keeps only the columns it
			// already has.
			System.Data.IColumnMappingCollection pCC = (tm != null) ? tm.ColumnMappings : null;
			DbDataReader dr = cmd.ExecuteReader();
			ITableInfo ti = dr as ITableInfo;
			int ret=0;
			string s;
			DataTable pSchema;

			// The body ends in a return, so only the reader's first result set is loaded.
			while(true) {
				s = ti.TableName;
				pSchema = dr.GetSchemaTable();

				// Add default mapping for source TABLE if needed	
				if(srcTableName == null && !tmc.Contains(s)) {
					// When the table has no mapping, one is added from the reader's table name to
					// this data table for later calls, unless that source name already has one.
					tmc.Add(s, tableName);
				}
				if(!SetupTableColumns(dataTable, pSchema,pCC)) {
					if(bOpened) conn.Close();
					throw new Exception();
				}

				int primaryKeyLength = dataTable.PrimaryKey.Length;
				int colcount =0;
				DataRow newRow=null;
				DataRow origrow=null;
				System.Object[] pOV=null;
				// Values are copied by ordinal, so column j of the table must line up with field j
				// of the reader. This holds when the table's columns were built from this reader's
				// schema in the same order.
				while(dr.Read()) {
					colcount = dr.FieldCount;
					newRow = dataTable.NewRow();
					for(int j = 0; j < colcount; j++) {
						newRow[j] = dr[j];
					}
					origrow=null;
					// Only the first primary-key column is used to find an existing row. With a
					// key, fetching the same rows again overwrites them in place instead of adding
					// duplicates.
					if(primaryKeyLength > 0)
						origrow = dataTable.Rows.Find(newRow[dataTable.PrimaryKey[0]]);
					if(origrow !=null )
					{
						pOV = newRow.ItemArray;
						// The key column is read only and already holds this value; a null entry leaves
						// it as it is.
						pOV[dataTable.PrimaryKey[0].Ordinal] = null;
						origrow.ItemArray = pOV;
					}
					else
					{
						dataTable.Rows.Add(newRow);
					}
					// The count includes rows merged into existing ones as well as rows added.
					ret++;
				}
				// Accepting here marks both new and merged rows Unchanged, so a later Update skips
				// them.
				if(AcceptChangesDuringFill)
					dataTable.AcceptChanges();
				dr.Close();
				if(bOpened) conn.Close();
				return ret;
			}
        }


        //
        // FillSchema for single result set and multiple result sets with DataSet Parameter
        //
		protected override unsafe System.Data.DataTable[] FillSchema(DataSet pDataSet, SchemaType schemaType, IDbCommand pCommand, string pSrcTable, CommandBehavior behavior) {
			// Builds or reuses one data set table for each result set of the command and adds new
			// ones to the data set. A GeoDataSet receives feature classes through its
			// FeatureClasses collection.
			FileGDBCommand cmd = (pCommand as FileGDBCommand);
			IDbConnection conn = cmd.Connection;
			bool bOpened = false;
			if(conn.State == ConnectionState.Closed) {	// open if not open
				conn.Open();
				bOpened = true;
			}

			System.Data.ITableMappingCollection pTMC = TableMappings;
			DbDataReader dr = cmd.ExecuteReader(behavior);
			FileGDBDataReader gdbdr = dr as FileGDBDataReader;
			ITableInfo ti = dr as ITableInfo;
			string destTableName = null;
			DataTable pSchema;
			IntPtr pTablePtr;
			unsafe 
			{
				FileGDBAPI.Table* pTable;

				bool bCreatedForCommand=false;
				DataTable pDataTable=null;
				System.Data.IColumnMappingCollection pCC=null;

				MissingMappingAction mma = MissingMappingAction;
				MissingSchemaAction msa = MissingSchemaAction;

				GeoDataSet pGeoDS = pDataSet as GeoDataSet;
				GeoDataFeatureClass pGeoFC=null;
				while (true) {

					string s = ti.TableName;
					// The check passes when srcTable or the default source table is mapped. Under
					// Ignore the result set is skipped; under Passthrough the name rules below
					// still run.
					if(!((pTMC != null && pTMC.Contains(pSrcTable)) || (pTMC != null && pTMC.Contains(DefaultSourceTableName)))) {
						if(mma == MissingMappingAction.Ignore) {
							if(!dr.NextResult()) break;
							else continue;
						}
						else
							if(mma == MissingMappingAction.Error) {
								if(bOpened) conn.Close();
								throw new InvalidOperationException();
							}
					}

					// Order of choice: a mapping for srcTable, then srcTable itself if it is not
					// empty, then the default mapping, then the reader's table name, then a fresh
					// name. Only the first and default-mapping branches supply column mappings.
					if((pTMC != null) && (pTMC.Contains(pSrcTable))) {
						ITableMapping pTM = pTMC[pSrcTable] as ITableMapping;
						destTableName=pTM.DataSetTable;
						pCC = pTM.ColumnMappings;

					}
					else if(pSrcTable.Length > 0) {
						destTableName = new string(pSrcTable.ToCharArray());
					}
					else if((pTMC != null) && (pTMC.Contains(DefaultSourceTableName))) {
						ITableMapping pTM = pTMC[DefaultSourceTableName] as ITableMapping;
						destTableName = pTM.DataSetTable;
						pCC = pTM.ColumnMappings;
					}
					else if(s != null && (s.Length>0)) {
						destTableName = new string(s.ToCharArray());
					}
					else {
						// Table name is null
						destTableName = FileGDBDataAdapter.GetSuggestedTableName(DefaultSourceTableName, pDataSet);
						if(pTMC != null &&(pTMC.Contains(destTableName))) {
							System.Data.ITableMapping pTM = pTMC[destTableName] as System.Data.ITableMapping;
							destTableName = pTM.DataSetTable;
							pCC = pTM.ColumnMappings;
						}
					}

					// The reader exposes the native table behind its current result set. It is
					// read only when a new table must be created.
					pTablePtr = gdbdr.GetCurrentTable();
					pTable = (FileGDBAPI.Table*)pTablePtr.ToPointer();
					pDataTable=null;
					bCreatedForCommand=false;

					if(!pDataSet.Tables.Contains(destTableName)) {
						if(msa == MissingSchemaAction.Ignore) {
							if(!dr.NextResult()) break;
							else continue;
						}
						else
							if(msa == MissingSchemaAction.Error) {
								if(bOpened) conn.Close();
								throw new InvalidOperationException();
							}

						// The new table is not added to the data set until its columns are set up.
						pDataTable = CreateDatasetTable( pTable,   destTableName);
						bCreatedForCommand=true;
					}
					else {
						pDataTable = pDataSet.Tables[destTableName];
					}
					pGeoFC = pDataTable as GeoDataFeatureClass;
				
					pSchema = dr.GetSchemaTable();
					if(!SetupTableColumns(pDataTable, pSchema, pCC))
						throw new Exception();


					if(bCreatedForCommand) {
						if(pGeoDS != null && pGeoFC != null)
							pGeoDS.FeatureClasses.Add(pGeoFC);
						else
							pDataSet.Tables.Add(pDataTable);
					}
				
					// Every result set goes through the same steps until the reader has none left.
					if(!dr.NextResult()) break;
				}
				dr.Close();
				if(bOpened)
					conn.Close();
				// Return the Table Schema Collection
				DataTableCollection dtc = pDataSet.Tables;
				int ct = dtc.Count;
				System.Array dtArray = System.Array.CreateInstance(typeof(System.Data.DataTable),ct);
				for(int i=0; i<ct; ++i)
					dtArray.SetValue(dtc[i], i);
				return dtArray as DataTable[];
			}
		}

        //
        // FillSchema for single result set and multiple result sets with DataTable Parameter
        //
		protected override System.Data.DataTable FillSchema(System.Data.DataTable pDataTable, SchemaType schemaType, IDbCommand pCommand, CommandBehavior behavior) {
			bool bOpened = false;


			// Fills one existing DataTable's columns from the result set whose table name matches
			// the mapped source name.
			FileGDBCommand cmd = (pCommand as FileGDBCommand);
			string pSrcTable=pDataTable.TableName;
			string destTableName = new string(pSrcTable.ToCharArray());

			IDbConnection conn = cmd.Connection;
			if(conn.State == ConnectionState.Closed) {	// open if not open
				conn.Open();
				bOpened = true;
			}
			MissingMappingAction mma = MissingMappingAction;

            System.Data.ITableMapping pTM = null;
			System.Data.IColumnMappingCollection pCC = null;
			// Under SchemaType.Source no mapping is looked up. The table's own name is then
			// matched against the reader's table names, and no column mappings apply.
			if(schemaType == SchemaType.Mapped)
			{
				ITableMappingCollection pTMC = TableMappings;
				if(pTMC != null) {
					pTM = FindByDataSetTable(pSrcTable);
					if(pTM == null )
						pTM = FindByDataSetTable(DefaultSourceTableName);
					if(pTM != null ) {
						// Under Mapped, the name to match switches from the data-set table name to
						// the mapping's source table name.
						destTableName = pTM.SourceTable;	
						pCC = pTM.ColumnMappings;
					}
				}
				if(pTM == null) {
					if(mma == MissingMappingAction.Ignore) {
						if(bOpened) conn.Close();
						return null;
					}
					else
						if(mma == MissingMappingAction.Error) {
							if(bOpened) conn.Close();
							throw new InvalidOperationException();
						}
				}
			}

			DbDataReader dr = cmd.ExecuteReader(behavior);
			ITableInfo ti = dr as ITableInfo;
			string s;
			DataTable pSchema;
			while (true) {
				s =ti.TableName;
				// The comparison ignores case, so a mapping source of "Roads" matches a reader
				// table named "ROADS". A null name takes the first result set.
				if(destTableName == null || string.Compare(destTableName,s,true) == 0 ) {
					pSchema = dr.GetSchemaTable();
					if(!SetupTableColumns(pDataTable, pSchema, pCC)) {
						if(bOpened) conn.Close();
						throw new Exception();
					}
					break;
				}
				// If no result set matches, the table is returned unchanged.
				if(!dr.NextResult()) break;
			}
			dr.Close();
			if(bOpened) conn.Close();
			return pDataTable;
		}

        public DataTable[] FillSchema(DataSet pDataSet, SchemaType schemaType, string pSrcTable)
        {
        	return FillSchema(pDataSet, schemaType, m_pSelectCommand, pSrcTable, CommandBehavior.Default);
        }


        public DataTable FillSchema(DataTable pDataTable, SchemaType schemaType)
        {
			return FillSchema(pDataTable, schemaType, m_pSelectCommand, CommandBehavior.Default);
        }


        /// <summary>
        /// Builds schema for every result set of the select command, keyed by each result set's own
        /// table name rather than by a caller-given source table.
        /// </summary>
        public override unsafe DataTable[] FillSchema(DataSet pDataSet, SchemaType schemaType)
        {
			// Always true, so the bOpened == bIsOpen tests below are the same as testing bOpened.
			bool bIsOpen = true;

			FileGDBCommand cmd = (m_pSelectCommand as FileGDBCommand);
			IDbConnection conn = cmd.Connection;
			bool bOpened = false;
			if(conn.State == ConnectionState.Closed) {	// open if not open
				conn.Open();
				bOpened = true;
			}



			System.Data.ITableMappingCollection pTMC = TableMappings;

			DbDataReader dr = cmd.ExecuteReader();
			FileGDBDataReader gdbdr = dr as FileGDBDataReader;
			ITableInfo ti = dr as ITableInfo;
			string destTableName = null;
			MissingMappingAction mma = MissingMappingAction;
			MissingSchemaAction msa = MissingSchemaAction;
			DataTable pSchema;
			unsafe 
			{

				FileGDBAPI.Table* pTable;

				System.Data.IColumnMappingCollection ppCC=null;

				bool bCreatedForCommand=false;
				DataTable pDataTable=null;


				GeoDataSet pGeoDS = pDataSet as GeoDataSet;
				GeoDataFeatureClass pGeoFC=null;


				while (true) {
					string s = ti.TableName;
					destTableName = new string(s.ToCharArray());

					if(schemaType == SchemaType.Mapped) {
						// Only under Mapped is a missing mapping for this result set checked.
						// Under Source every result set goes on to GetDestinationTableInfo.
						if(!((pTMC != null && pTMC.Contains(s)) || (pTMC != null && pTMC.Contains(DefaultSourceTableName)))) {
							if(mma == MissingMappingAction.Ignore) {
								if(!dr.NextResult()) break;
								else continue;
							}
							else
								if(mma == MissingMappingAction.Error) {
									if(bOpened) conn.Close();
									throw new InvalidOperationException();
								}
						}
					}

					ppCC = null;
					// This may add a new mapping from the reader's table name to the destination
					// name. Later fills can then find it.
					GetDestinationTableInfo(pDataSet, s, pTMC, ref destTableName, ref ppCC);

					System.IntPtr pTablePtr = gdbdr.GetCurrentTable();
					pTable = (FileGDBAPI.Table*)pTablePtr.ToPointer();
					pDataTable=null;
					bCreatedForCommand=false;

					if(!pDataSet.Tables.Contains(destTableName)) {
						if(msa == MissingSchemaAction.Ignore) {
							if(!dr.NextResult()) break;
							else continue;
						}
						else
							if(msa == MissingSchemaAction.Error) {
								if(bOpened) conn.Close();
								throw new InvalidOperationException();
								
							}

						pDataTable = CreateDatasetTable(pTable,  destTableName);

						bCreatedForCommand=true;
					}
					else {
						pDataTable = pDataSet.Tables[destTableName];
					}
					pGeoFC = pDataTable as GeoDataFeatureClass;
				
					pSchema = dr.GetSchemaTable();
					if(!SetupTableColumns(pDataTable, pSchema, ppCC)) {
						// The connection is closed only when this call opened it.
						if(bOpened == bIsOpen)
							conn.Close();
						throw new Exception();
					}

					if(bCreatedForCommand) {
						if(pGeoDS != null && pGeoFC != null)
							pGeoDS.FeatureClasses.Add(pGeoFC);
						else
							pDataSet.Tables.Add(pDataTable);
					}
				
					if(!dr.NextResult()) break;
				}
				dr.Close();
				if(bOpened == bIsOpen)
					conn.Close();
				// Return the Table Schema Collection
				DataTableCollection dtc = pDataSet.Tables;
				int ct = dtc.Count;
				System.Array dtArray = System.Array.CreateInstance(typeof(System.Data.DataTable),ct);
				for(int i=0; i<ct; ++i)
					dtArray.SetValue(dtc[i], i);
				return dtArray as DataTable[];
			}
        }

        //
        // Update DataRow
        // Insert/Update/Delete Features
        //
		protected override int Update(System.Data.DataRow[] dataRows, System.Data.Common.DataTableMapping tableMapping) 
		{
			// Sends each row with the command that matches its state. The row is accepted after
			// the command runs, or when a failure happens once RowUpdated has been created with a
			// status other than ErrorsOccurred.
			StatementType stmtType;
			IDbCommand command = null;
			DataRow dataRow=null;
			int total = dataRows.Length ;
			for(int i=0; i<total; ++i) {
				dataRow = dataRows[i];
				switch(dataRow.RowState) {
					case DataRowState.Added:
						stmtType = StatementType.Insert;
						command = m_pInsertCommand;
						break;
					case DataRowState.Deleted:
						stmtType = StatementType.Delete;
						command = m_pDeleteCommand;
						break;
					case DataRowState.Modified:
						stmtType = StatementType.Update;
						command = m_pUpdateCommand;
						break;
					// Rows in any other state, such as Unchanged or Detached, are sent with the
					// insert command.
					default:
						stmtType = StatementType.Insert;
						command = m_pInsertCommand;			
						break;
				}
				RowUpdatingEventArgs e = CreateRowUpdatingEvent(dataRow, command, stmtType, tableMapping);
				DataColumnMappingCollection pCC=null;
				if(tableMapping !=null) {
					pCC = tableMapping.ColumnMappings;
				}
				if(command != null)
				{
					// Parameters are filled from the row's current values before RowUpdating
					// fires, so handlers see and may change them.
					FileGDBCommandBuilder.AddCurrentValuesToParameters(command, dataRow, pCC, stmtType);
				}
				OnRowUpdating(e);
				// With no command of this kind set, the command is taken from the event args after
				// the handlers ran. A handler must set one there, since the args were built with a
				// null command.
				if(command == null){
					command = e.Command;
				}
				UpdateRowSource updatedRowSource = command.UpdatedRowSource;
				RowUpdatedEventArgs e2 =null;
				try 
				{
					command.ExecuteNonQuery();
					e2 = CreateRowUpdatedEvent(dataRow, command, stmtType, tableMapping);
					OnRowUpdated(e2);
				}
				catch(Exception) 
				{
					// An exception before RowUpdated was created, such as from ExecuteNonQuery, is
					// rethrown. The row is then not accepted and the rest of the batch is not
					// sent.
					if(e2 == null || e2.Status == UpdateStatus.ErrorsOccurred) {
						throw;
					}					
				}
				// Accepting a Deleted row removes it from its table. A Modified or Added row
				// becomes Unchanged.
				dataRow.AcceptChanges();
			}
			// Returns 0 whatever rows were sent. The Update overloads that add up these results
			// therefore add zeros.
			return 0;
		}



        //
        // Update<T> DataTable to Datasource
        // Iterates through datarows, checks RowState, and makes corresponding Update/Insert Command calls.
        //
        public int Update(DataSet dataSet, string srcTable)
        {
			// Finds the data set's table named srcTable and sends its changed rows. It throws
			// InvalidOperationException when no such table is found.
			System.Data.DataTableCollection pDtc=null;
            if (dataSet == null) {
				throw new ArgumentNullException();
			}
			pDtc = dataSet.Tables;

			System.Data.DataTable dtSrc=null;
			dtSrc = pDtc[srcTable];
			// With a single table in the data set, the name is compared once more, ignoring case,
			// before giving up.
			if(dtSrc == null && pDtc.Count == 1) {
				System.Data.DataTable dt0 = pDtc[0];
				if(string.Compare(srcTable, dt0.TableName,true) == 0) {
					dtSrc = dt0;
				}
			}
			if(dtSrc ==null)
				throw new InvalidOperationException();

			return Update(dtSrc);	
        }

        public int Update(DataTable dataTable)
        {
			DataRowCollection pDRC=null;
			DataSet pds = dataTable.DataSet;
			pDRC = dataTable.Rows;
			int total = pDRC.Count;
			int rowsAffected = 0;
			DataRow dr;
			DataRow[] drs;
			// Rows are sent one at a time in collection order, and unchanged rows are skipped. They
			// are read from a copy, since a deleted row leaves the collection once it is accepted.
			DataRow[] rows = new DataRow[total];
			pDRC.CopyTo(rows, 0);
			for(int i = 0; i < total; ++i) {
				dr = rows[i];
				if(dr.RowState == DataRowState.Unchanged)
					continue;
				drs = new System.Data.DataRow[1];
				drs[0] = dr;
				rowsAffected = rowsAffected + Update(drs);
			}

			return rowsAffected;
        }

        public override int Update(DataSet dataSet)
        {
			// Each table is sent in collection order, with its own mapping lookup done per batch
			// of rows.
			DataTableCollection pDTC = dataSet.Tables;
			int total = pDTC.Count;
			int rowsAffected=0;
			DataTable pDT =null;
			for(int i = 0; i < total; ++i) {
				pDT = pDTC[i];
				rowsAffected = rowsAffected + Update(pDT); 
			}
			return rowsAffected;
        }

        /// <summary>
        /// Maps the rows' table to a DataTableMapping and sends the rows. All rows are expected to
        /// belong to the first row's table, since only that one is looked at.
        /// </summary>
        public int Update(DataRow[] dataRows)
        {
			// The rows' table picks the mapping whose data-set table it is; a table with none is
			// passed through under its own name.
			if(dataRows.Length == 0)
				return 0;
			string tableName = dataRows[0].Table.TableName;
			// The cast yields null for an ITableMapping that is not a DataTableMapping, and the
			// pass-through mapping is used then too.
			DataTableMapping pDTM = FindByDataSetTable(tableName) as DataTableMapping ?? new DataTableMapping(tableName, tableName);

			return Update(dataRows, pDTM);
        }

		public event FileGDBRowUpdatedEventHandler RowUpdated;

		public event FileGDBRowUpdatingEventHandler RowUpdating; 

		/// <summary>
		/// Both factories return the FileGDB event-args types, which the On methods below cast back
		/// to.
		/// </summary>
		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) 
		{
			return new FileGDBRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) 
		{
			return new FileGDBRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs args) 
		{
			// Args of another type reach handlers as null after the cast.
			FileGDBRowUpdatedEventArgs ue = args as FileGDBRowUpdatedEventArgs;
			if(RowUpdated != null)
				RowUpdated(this, ue);
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs args) 
		{
			FileGDBRowUpdatingEventArgs ue = args as FileGDBRowUpdatingEventArgs;
			if(RowUpdating != null)
				RowUpdating(this, ue);
		}
		/// <summary>
		/// Gives the native workspace pointer from the select command's geodatabase connection, or
		/// null when the select command is not a FileGDBCommand.
		/// </summary>
		private unsafe FileGDBAPI.Geodatabase* GetGeodatabase() {
			FileGDBCommand cmd = m_pSelectCommand as FileGDBCommand;
			if(cmd == null) 
				return null;
			FileGDBConnection pConn = cmd.GeodatabaseConnection;
			unsafe 
			{
				return (FileGDBAPI.Geodatabase*)pConn.GetWorkspacePtr().ToPointer();
			}
		}

		/// <summary>
		/// The mapping for the data-set table, or null when there is none; the collection's own
		/// GetByDataSetTable throws for a missing one.
		/// </summary>
		private ITableMapping FindByDataSetTable(string dataSetTable) {
			int index = TableMappings.IndexOfDataSetTable(dataSetTable);
			return index < 0 ? null : TableMappings[index];
		}

		private void NotSupported() {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Adds a column to the destination table for each row of the reader's schema table. It
		/// skips any column whose mapped or own name already exists.
		/// </summary>
		private bool SetupTableColumns(DataTable pDestTable, DataTable pSchema, System.Data.IColumnMappingCollection pCC) {
			DataColumn dc;
			DataRowCollection pDRC = null;
			DataColumnCollection pDCC  = null; 
			DataRow dr=null;
			string colKey;


			System.Data.IColumnMapping pCM;
			pCM = null;
			System.Data.MissingSchemaAction msa = MissingSchemaAction;
			// With no column mappings, Ignore adds nothing and Error throws. Add and AddWithKey go
			// on to add columns under their source names.
			if(pCC == null) {
				if(msa == MissingSchemaAction.Ignore)
					return true;
				else
					if(msa == MissingSchemaAction.Error) {
						throw new InvalidOperationException();
					}
			}

			pDRC = pSchema.Rows;
			pDCC = pSchema.Columns;
			// Positions of the standard schema-table columns read below. Each named column must be
			// present, since a missing one gives index -1 and the row lookup fails.
			int columnNameIndex = pDCC.IndexOf("ColumnName");
			int ordinalIndex = pDCC.IndexOf("ColumnOrdinal");
			int precisionIndex = pDCC.IndexOf("NumericPrecision");
			int scaleIndex = pDCC.IndexOf("NumericScale");
			int dataTypeIndex = pDCC.IndexOf("DataType");
			int allowNullIndex = pDCC.IndexOf("AllowDBNull");
			int readOnlyIndex = pDCC.IndexOf("IsReadOnly");
			int uniqueIndex = pDCC.IndexOf("IsUnique");
			int rowVersionIndex =	pDCC.IndexOf("IsRowVersion");
			int keyIndex =	pDCC.IndexOf("IsKey");
			int autoIncrementIndex =	pDCC.IndexOf("IsAutoIncrement");
			int longIndex =	pDCC.IndexOf("IsLong");


			int total = pDRC.Count;
			for (int i = 0; i < total; i++) {
				dr = pDRC[i];
				
                string columnName = dr[columnNameIndex] as string;
				colKey = columnName;
				// pCM is reset to null at the start of each pass, so a mapping found for one column
				// never renames the next one.
				pCM = null;
				// A column mapping renames the column. For example, a source column OBJECTID
				// mapped to Id is added as Id.
				if(pCC != null && pCC.Contains(columnName) == true) {
					pCM = pCC[columnName] as System.Data.IColumnMapping;
				}
				if(pCM != null )
					colKey = pCM.DataSetColumn;

				// An existing column with this name is kept as it is, with its type and flags
				// unchanged.
				if(pDestTable.Columns.Contains(colKey))
					continue;
				dc = null;
				Type t = dr[dataTypeIndex] as Type;
				Type[] ifs = t.GetInterfaces();
				for(int j=0; j<ifs.Length; ++j) {
					// A column whose CLR type implements IGeometry becomes a GeoDataColumn. It
					// takes its spatial reference and grid size from the destination table when
					// that table is a GeoDataFeatureClass; in a plain table it carries neither.
					if(ifs[j] ==  typeof(IGeometry)) {
						dc = new GeoDataColumn();
						GeoDataFeatureClass pGDFC = pDestTable as GeoDataFeatureClass;
						if(pGDFC != null) {
							double gridSize = pGDFC.GridSize;
							Proxies.SpatialReference spatRef = pGDFC.SpatialRef;

							System.Data.PropertyCollection pDEP = dc.ExtendedProperties;
							pDEP["SpatialReference"] = spatRef;
							pDEP["GridSize"] = gridSize;
						}

						dc.ColumnMapping = MappingType.Element;
					}
				}
				if(dc == null)
					dc = new DataColumn();

				dc.ColumnName = colKey; 
				// Precision and scale are converted, so non-numeric schema values throw here, but
				// neither value is applied to the column.
				int cPrecision = Convert.ToInt32(dr[precisionIndex]);
				int cScale  = Convert.ToInt32(dr[scaleIndex]);
				dc.AllowDBNull	= Convert.ToBoolean(dr[allowNullIndex]);
				bool bAutoIncrement = Convert.ToBoolean(dr[autoIncrementIndex]);
				dc.AutoIncrement = bAutoIncrement;
				dc.DataType			= dr[dataTypeIndex] as Type;
				dc.ReadOnly			= Convert.ToBoolean(dr[readOnlyIndex]);
				dc.Unique			= Convert.ToBoolean(dr[uniqueIndex]);

				pDestTable.Columns.Add(dc);
				// An auto-increment column becomes the table's whole primary key. If several
				// columns are auto-increment, the last one added wins. Fill then uses it to merge
				// rows.
				if(bAutoIncrement == true) {
					
					DataColumn[] dcPK = new DataColumn[1];
					dcPK[0] = dc;
					pDestTable.PrimaryKey = dcPK;
				}
			}
            return true;
        }

		/// <summary>
		/// Links an origin table and a destination table to a relationship table found through the
		/// mapping for the relationship class name. Only the first origin key and the first
		/// destination key are used.
		/// </summary>
		private void SetupAttributedRelations(string pOriginOC, string pDestOC, Proxies.DERelationshipClass pRClass,
		IColumnMappingCollection pOriginCC, IColumnMappingCollection pDestCC, DataTableCollection pDTCollection, ITableMappingCollection pTMC,
		DataTable pOriginDataTable, DataTable pDestDataTable) {

			RelationshipClassKey[] pOriginClassKeys = pRClass.OriginClassKeys;
			string sOriginObjKey = pOriginClassKeys[0].ObjectKeyName;
			string sOriginClassKey = pOriginClassKeys[0].ClassKeyName;

			RelationshipClassKey[] pDestClassKeys = pRClass.DestinationClassKeys;
            string sDestObjKey = pDestClassKeys[0].ObjectKeyName;
			string sDestClassKey = pDestClassKeys[0].ClassKeyName;

			string sRelateClass = pRClass.Name;

			DataTable rTable=null;
			ITableMapping pTM = pTMC[sRelateClass] as ITableMapping;
			// The method quietly does nothing when the relationship class has no table mapping, or
			// when its mapped table is not in the collection.
			if(pTM == null) {
				return;
			}
			System.Data.IColumnMappingCollection pCC;

			string sRelatedTableName = pTM.DataSetTable; 
			rTable = pDTCollection[sRelatedTableName];
			if(rTable == null) 
				return;

			pCC = pTM.ColumnMappings;

			string oIdKey = new string(sOriginObjKey.ToCharArray());
			string dIdKey = new string(sDestObjKey.ToCharArray());

			string oIdRelateKey = new string(sOriginClassKey.ToCharArray());
			string dIdRelateKey = new string(sDestClassKey.ToCharArray());

			IColumnMapping pCM =null;
			// Each key name falls back to its raw name unless the matching column-mapping
			// collection maps it to a data-set column.
			int colIndex = pOriginCC.IndexOf(sOriginObjKey);
			if(colIndex >= 0) {
				pCM = pOriginCC[sOriginObjKey] as IColumnMapping;
				oIdKey = pCM.DataSetColumn;
			}
			colIndex = pDestCC.IndexOf(sDestObjKey);
			if(colIndex >= 0) {
				pCM = pDestCC[sDestObjKey] as IColumnMapping;
				dIdKey = pCM.DataSetColumn;
			}
			colIndex = pCC.IndexOf(sOriginClassKey);
			if(colIndex >= 0) {
				pCM = pCC[sOriginClassKey] as IColumnMapping;
				oIdRelateKey = pCM.DataSetColumn;
			}
			colIndex = pCC.IndexOf(sDestClassKey);
			if(colIndex >= 0) {
				pCM = pCC[sDestClassKey] as IColumnMapping;
				dIdRelateKey = pCM.DataSetColumn;
			}
			DataColumn oIdDC = pOriginDataTable.Columns[oIdKey];
			DataColumn dIdDC = pDestDataTable.Columns[dIdKey];
			DataColumn oIdRelateDC = rTable.Columns[oIdRelateKey];
			DataColumn dIdRelateDC = rTable.Columns[dIdRelateKey];

			DataRelationCollection pOriginRelations = pOriginDataTable.ChildRelations;
			DataRelationCollection pDestRelations = pDestDataTable.ChildRelations;

            short isComposite = (short)(pRClass.IsComposite ? 1 : 0);
			// Both relations use the relationship class name, but each goes to a different table's
			// ChildRelations, one on the origin side and one on the destination side.
			DataRelation pOriginRelation = new DataRelation(sRelateClass, oIdDC, oIdRelateDC);
			pOriginRelations.Add(pOriginRelation);
			SetupConstraints(pOriginDataTable, rTable, pOriginRelation, oIdDC, oIdRelateDC, isComposite);
			DataRelation pDestRelation = new DataRelation(sRelateClass, dIdDC, dIdRelateDC);
			pDestRelations.Add(pDestRelation);
			SetupConstraints(pDestDataTable, rTable, pDestRelation, dIdDC, dIdRelateDC, isComposite);

		}

		/// <summary>
		/// Sets the rules on the relation's child foreign key, creating it if the relation has
		/// none. It also makes sure the parent column has a unique constraint.
		/// </summary>
		private void SetupConstraints(DataTable pOriginDataTable, DataTable pDestDataTable, DataRelation pDataRelation, DataColumn pOriginDataColumn, DataColumn pDestDataColumn,
		short isComposite) {

			ForeignKeyConstraint pForeignKeyConstraint=null;
			UniqueConstraint uniqueConstraint=null;
			pForeignKeyConstraint = pDataRelation.ChildKeyConstraint;
			if(pForeignKeyConstraint == null) {
				pForeignKeyConstraint = new ForeignKeyConstraint(pOriginDataColumn, pDestDataColumn);
				pDestDataTable.Constraints.Add(pForeignKeyConstraint);
			}
			pForeignKeyConstraint.AcceptRejectRule = AcceptRejectRule.Cascade;

			// A composite relationship deletes child rows with their parent; otherwise their key
			// column is set to null.
			if(isComposite != 0)
				pForeignKeyConstraint.DeleteRule = System.Data.Rule.Cascade;
			else
				pForeignKeyConstraint.DeleteRule = System.Data.Rule.SetNull;
			pForeignKeyConstraint.UpdateRule = System.Data.Rule.Cascade;

			uniqueConstraint = pDataRelation.ParentKeyConstraint;
			if(uniqueConstraint == null) {
				uniqueConstraint = new UniqueConstraint(pOriginDataColumn);
				pOriginDataTable.Constraints.Add(uniqueConstraint);
			}
		}

		/// <summary>
		/// Returns the first name not already in the data set. The name's last character is bumped
		/// while it is 0 to 8, and "1" is appended otherwise. For example, "Table" becomes
		/// "Table1", then "Table2" and so on up to "Table9", and then "Table91".
		/// </summary>
		private static string GetSuggestedTableName(string pSourceName, DataSet pDataset) {
			string TestName = new string(pSourceName.ToCharArray());
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			while (true) {
				if(!pDataset.Tables.Contains(TestName))
					return TestName;

				b.Remove(0, b.Length);
				// pSourceName must not be empty, since its last character is read.
				char lastChar = TestName[TestName.Length-1];
				int digit = lastChar - '0';
				if(digit >= 0 && digit <= 8) {
					digit = digit + 1;
					lastChar = Convert.ToChar('0' + digit);
					b.Append(TestName.Substring(0, TestName.Length-1));

				}
				else  {
					lastChar = '1';
					b.Append(TestName);
				}
				b.Append(lastChar);
				TestName = b.ToString();
			}
		}

		/// <summary>
		/// Sets the destination name and column mappings for a result set's source table name. It
		/// tries a mapping for that name, then the default mapping. Otherwise it adds a new mapping
		/// from the source name to the incoming name, or to a suggested name when the incoming name
		/// is empty.
		/// </summary>
		private static void GetDestinationTableInfo(System.Data.DataSet pDataset, string pTableName, ITableMappingCollection pTMC, ref string pDestTableName, ref IColumnMappingCollection ppCC) {

			ITableMapping pTM=null;
			if(pTMC.Contains(pTableName)) {
				ITableMapping pTM2 = pTMC[pTableName] as ITableMapping;
				pDestTableName = pTM2.DataSetTable;
				ppCC = pTM2.ColumnMappings;

			}
			else if(pTMC.Contains(DefaultSourceTableName)) {
				pTM = pTMC[DefaultSourceTableName] as ITableMapping;
				pDestTableName=pTM.DataSetTable;
				ppCC = pTM.ColumnMappings;
			}
			else if(pDestTableName.Length == 0) {

				pDestTableName = FileGDBDataAdapter.GetSuggestedTableName(DefaultSourceTableName, pDataset);
				// The new mapping has no column mappings, so ppCC stays as passed in. The caller
				// passes null.
				pTMC.Add(pTableName, pDestTableName);
			}
			else {
				pTMC.Add(pTableName, pDestTableName);
			}			
		}


		/// <summary>
		/// Makes an empty DataTable named pDestTableName for the native table. A feature class
		/// gives a GeoDataFeatureClass instead.
		/// </summary>
		private unsafe DataTable CreateDatasetTable(FileGDBAPI.Table* pTable, string pDestTableName) {
			DETable pDETable = GdbInterop.GetDETable(pTable);
			string tableName = pDETable.Name;

            IGeodatabase gdb = null;

			esriDatasetType dsType = pDETable.DatasetType;

            IDbConnection conn = m_pSelectCommand.Connection;

            gdb = conn as IGeodatabase;

            // The native table gives only its name and dataset type. The full description is then
            // read again through the select command's connection, which is used as an
            // IGeodatabase.
            pDETable = GdbInterop.GetDETable(tableName, dsType,gdb);

            DEFeatureClass pDEFC=null;
			Proxies.SpatialReference gsr=null;

			Proxies.Field pField=null;
			Proxies.GeometryDef pGeomDef = null;
			DataTable pDestTable=null;
			GeoDataFeatureClass pGeoDestTable=null;

            pDEFC = pDETable as DEFeatureClass;
			if(pDEFC == null) {
				pDestTable  = new DataTable(pDestTableName);
			}
			else {
				gsr = pDEFC.SpatialReference;
				// The grid size comes from the shape field's geometry definition. It becomes part
				// of the new table together with the feature class's spatial reference, and
				// SetupTableColumns later copies both onto geometry columns.
				pField = GdbInterop.GetField(pDETable, pDEFC.ShapeFieldName);
				pGeomDef = pField.GeometryDef;
				double gridSize = pGeomDef.GridSize0;
				pGeoDestTable = new GeoDataFeatureClass(pDestTableName, gsr,gridSize);
				pDestTable = pGeoDestTable;

			}
			return pDestTable;

		}
	}
}
