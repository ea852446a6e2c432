/*
 * Implements an ADO.NET command for a file geodatabase that accepts only text commands. It holds
 * command text, an optional FileGDBConnection and a GeoDataParameterCollection, and passes all
 * three to a FileGDBDataReader when executed; the connection must be set and open at that point.
 * GetFilterFromParameters turns parameters into a Filter: it joins equality predicates built by
 * GetCommandString onto the where text and takes a geometry parameter as the spatial query.
 * Cancel, transactions, non-text command types and a zero timeout are rejected with exceptions.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Drawing;
using DordeZa.Data.GeoDataTypes;
using DordeZa.Data.GeoDataClient;
using System.ComponentModel;
using System.Text;
using System.Globalization;

namespace DordeZa.Data.FileGDBClient
{
	[ToolboxBitmap("C:\\FileGDBProvider\\FileGDBClient\\FileGDBCommand.bmp")]
	public partial class FileGDBCommand : DbCommand
	{
		internal string m_pCommandText;
		internal int m_commandTimeout;
		internal CommandType m_commandType;
		/// <summary>
		/// Null when no connection is set or when a connection of another type was assigned,
		/// because every assignment casts with as.
		/// </summary>
		internal FileGDBConnection m_pConnection;
		internal DbParameterCollection m_parameters;
		internal IDbTransaction m_transaction;
		internal UpdateRowSource m_source;
		internal bool m_designTimeVisible;

		/// <summary>
		/// Adds the command to the container and disposes it if Add throws. Timeout, command type
		/// and parameter collection are set as in the other constructors.
		/// </summary>
		public FileGDBCommand(IContainer pCont)
		{
			// Every constructor starts from a 30-second timeout, the Text command type and
			// design-time visibility.
			m_commandTimeout = 30;
			m_commandType = CommandType.Text;
			m_designTimeVisible = true;
			bool bdone =false;
			try
			{
				m_parameters = new GeoDataParameterCollection();
				pCont.Add(this);
				bdone = true;
			}
			finally
			{
				if(bdone == false)
				{
					this.Dispose(true);
				}
			}
		}

		[Description("FileGDB command text to execute.")]
		public override string CommandText
		{
			get
			{
				return m_pCommandText;
			}
			set
			{
				m_pCommandText = value;
			}
		}

		[Description("Time to wait for the FileGDB command to execute.")]
		public override int CommandTimeout
		{
			get
			{
				return m_commandTimeout;
			}
			set
			{
				// Zero is refused with NotSupportedException and leaves the old value; any other
				// value, negative ones included, is stored unchecked.
				if( value == 0 )
					this.NotSupported();
				m_commandTimeout = value;
			}
		}

		[Description("How to interpret the FileGDB command text.")]
		public override CommandType CommandType
		{
			get
			{
				return m_commandType;
			}
			set
			{
				// Only CommandType.Text is accepted; StoredProcedure or TableDirect throws
				// NotSupportedException before the field changes.
				if( value != CommandType.Text )
					this.NotSupported();
				m_commandType = value;
			}
		}

		[Description("FileGDB connection used by the FileGDB command.")]
		protected override DbConnection DbConnection
		{
			get
			{
				return m_pConnection;
			}
			set
			{
				m_pConnection = (value as FileGDBConnection);
			}
		}

		public FileGDBConnection GeodatabaseConnection
		{
			get
			{
				return m_pConnection;
			}
		}

		public FileGDBCommand(string strCommand, IDbConnection conn)
		{
			m_commandTimeout = 30;
			m_commandType = CommandType.Text;
			m_designTimeVisible = true;
			// bdone stays false only if a step inside the try throws; the finally block then
			// disposes the half-built command before the exception propagates.
			bool bdone = false;
			try
			{
				// Any other IDbConnection type becomes null here, so a later execute fails with
				// InvalidOperationException.
				m_pConnection = conn as FileGDBConnection;
				m_pCommandText = strCommand;
				m_parameters = new GeoDataParameterCollection();
				bdone = true;
			}
			finally
			{
				if(bdone == false)
				{ this.Dispose(true); }
			}
		}
		public FileGDBCommand(string strCommand)
		{
			m_commandTimeout = 30;
			m_commandType = CommandType.Text;
			m_designTimeVisible = true;
			bool bdone = false;
			try
			{
				m_pCommandText = strCommand;
				m_parameters = new GeoDataParameterCollection();
				bdone = true;
			}
			finally
			{
				if(bdone == false)
				{ this.Dispose(true); }
			}
		}

		public FileGDBCommand()
		{
			m_commandTimeout = 30;
			m_commandType = CommandType.Text;
			m_designTimeVisible = true;
			bool bdone = false;
			try
			{
				m_parameters = new GeoDataParameterCollection();
				bdone = true;
			}
			finally
			{
				if(bdone == false)
				{ this.Dispose(true); }
			}
		}

		/// <summary>
		/// The call writes a debug trace and then always throws NotSupportedException.
		/// </summary>
		public override void Cancel()
		{
			System.Diagnostics.Debug.WriteLine("FileGDBCommand.Cancel");
			this.NotSupported();
		}

		/// <summary>
		/// Does nothing beyond a debug trace, so callers may call it without effect on execution.
		/// </summary>
		public override void Prepare()
		{
			System.Diagnostics.Debug.WriteLine("FileGDBCommand.Prepare");
			// not supported
		}

		/// <summary>
		/// Parameters made through DbCommand.CreateParameter are GeoDataParameter instances, the
		/// type GetCommandString reads.
		/// </summary>
		protected override DbParameter CreateDbParameter()
		{
			return new GeoDataParameter();
		}

		public virtual DbDataReader ExecuteReader()
		{
			FileGDBDataReader reader = null;
			System.Diagnostics.Debug.WriteLine("FileGDBCommand.ExecuteReader");
			// A reader is only built over an open connection; a missing, closed or broken one
			// throws InvalidOperationException before any reader exists.
			if( m_pConnection == null ||
				m_pConnection.State != ConnectionState.Open )
				throw new System.InvalidOperationException("Connection must valid and open");
			reader = new FileGDBDataReader();
			// Init receives the command's own parameter collection, so the reader works from the
			// values it holds at this call.
			reader.Init(m_pConnection,this.m_pCommandText,m_parameters);
			return reader;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			FileGDBDataReader reader = null;
			DbDataReader pRvalVar;
			// Default behavior reuses ExecuteReader; any other flag set, such as SingleRow or
			// CloseConnection, builds the reader with that behavior after the same open-connection
			// check.
			if(behavior == CommandBehavior.Default)
			{
				pRvalVar = this.ExecuteReader();
			}
			else
			{
				if( m_pConnection == null ||
					m_pConnection.State != ConnectionState.Open )
					throw new System.InvalidOperationException("Connection must be valid and open");
				reader = new FileGDBDataReader(behavior);
				reader.Init(m_pConnection,this.m_pCommandText,m_parameters);
				pRvalVar = reader;	
			}
			return pRvalVar;
		}

		public override bool DesignTimeVisible
		{
			get
			{
				return m_designTimeVisible;
			}
			set
			{
				m_designTimeVisible = value;
			}
		}

		[Description("The FileGDB parameters collection.")]
		protected override DbParameterCollection DbParameterCollection
		{
			get
			{
				return m_parameters;
			}
		}

		[Browsable(false)]
		protected override DbTransaction DbTransaction
		{
			// Both reading and assigning the transaction throw a plain Exception, so any caller
			// that touches DbCommand.Transaction fails.
			get
			{
				//not supported
				throw new Exception("Not supported");
			}
			set
			{
				//not supported
				throw new Exception("Not supported");
			}
		}

		[Description("When used by a FileGDBDataAdapter.Update, how command results are applied to the current DataRow.")]
		public override UpdateRowSource UpdatedRowSource
		{
			get
			{
				return m_source;
			}
			set
			{
				m_source = value;
			}
		}
		#region internal methods
		internal void TransferChanges(IntPtr wsPtr,ArrayList pAL,StatementType sType)
		{
			// Dispatches rows to the transfer step matching the statement type; Select, Batch or
			// any other value throws an Exception with no message.
			if(sType == StatementType.Insert)
			{
				this.TransferInserts(wsPtr,pAL);
			}
			else if (sType == StatementType.Update)
			{
				this.TransferUpdates(wsPtr,pAL);
			}
			else if( sType == StatementType.Delete)
			{
				this.TransferDeletes(wsPtr,pAL);
			}
			else
			{
				throw new Exception();
			}
		}

		//this method will throw not supported exception
		internal void NotSupported()
		{
			throw new System.NotSupportedException();
		}

		internal void NotImpl()
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Builds the query filter by appending each non-spatial parameter to the where text with "
		/// AND ", so ("A &gt; 1", [Name = "x"]) gives "A &gt; 1 AND Name = 'x'", and ("", [Name =
		/// "x"]) gives "Name = 'x'". Parameters that
		/// produce no text are skipped. The return value is always 0.
		/// </summary>
		internal static int GetFilterFromParameters(string pColumns,string pWhere,DbParameterCollection pParameters,ref Filter filter)
		{
			GeoDataSpatialParameter pGSP_Var = null;
			StringBuilder sb = null;
			GeoDataParameter pGPVar = null;
			string cmdStr = null;
			IEnumerator enumVals = pParameters.GetEnumerator();
			enumVals.Reset();
			if(pWhere != null)
			{
				sb= new StringBuilder(pWhere);
			}
			else
			{
				sb= new StringBuilder();
			}
			while(enumVals.MoveNext())
			{
				pGPVar = enumVals.Current as GeoDataParameter;
				//check to see if spatial
				if(pGPVar.GeoDataType == GeoDataType.Geometry)
				{
					// Geometry parameters never enter the where text; each one overwrites
					// pGSP_Var, so with two geometry parameters only the later one supplies the
					// spatial filter.
					pGSP_Var = pGPVar as GeoDataSpatialParameter;
				}
				else
				{
					cmdStr = FileGDBCommand.GetCommandString(pGPVar);
					if(cmdStr != null)
					{
						if(sb.Length > 0)
							sb.Append(" AND ");
						sb.Append(cmdStr);
					}
				}
			}
			filter = new Filter();
			filter.WhereClause = sb.ToString();
			filter.SubFields = pColumns;
			// Without a geometry parameter the filter keeps whatever spatial relation, spatial
			// reference and query geometry a new Filter has.
			if(pGSP_Var != null)
			{
				filter.SpatialRel = pGSP_Var.SpatialRelType;
				filter.SR = pGSP_Var.OutputSpatialReference;
				filter.QueryGeometry = pGSP_Var.Value as ISpatialOperator;
			}
			return 0;
		}
		
		internal static string GetCommandString(object pGeoParameter)
		{
			StringBuilder sb = null;
			GeoDataParameter pGeoParam = null;
			GeoDataType gType;
			string pColumn = null;
			object sqlVal = null;
			pGeoParam = pGeoParameter as GeoDataParameter;
			// Anything that is not a GeoDataParameter yields null, which GetFilterFromParameters
			// treats as no predicate.
			if( pGeoParam == null )
				return null;
			sb = new StringBuilder();
			pColumn = pGeoParam.SourceColumn;
			sqlVal = pGeoParam.Value;
			gType = pGeoParam.GeoDataType;
			switch(gType)
			{
				case GeoDataType.Byte:
					sb.Append(pColumn);
					sb.Append(" = ");
					// Conversion uses the invariant culture, so source column Flag with value 7
					// gives "Flag = 7".
					sb.Append(Convert.ToByte(sqlVal, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
					break;

				case GeoDataType.Boolean:
					sb.Append(pColumn);
					sb.Append(" = ");
					// Boolean.ToString gives True or False, so source column Active with value 1
					// gives "Active = True".
					sb.Append(Convert.ToBoolean(sqlVal, CultureInfo.InvariantCulture).ToString());
					break;

				case GeoDataType.Date:
					sb.Append(pColumn);
					sb.Append(" = ");
					// A date literal in the invariant form the where clauses take, whatever the
					// machine's culture.
					sb.Append(ToLiteral(Convert.ToDateTime(sqlVal, CultureInfo.InvariantCulture)));
					break;

				case GeoDataType.Char:
				case GeoDataType.String:
					sb.Append(pColumn);
					sb.Append(" = ");
					sb.Append("'");
					// Single quotes inside the value are doubled so the literal stays closed: it's
					// becomes Name = 'it''s'.
					sb.Append(sqlVal.ToString().Replace("'", "''"));
					sb.Append("'");
					break;

				// Every other GeoDataType yields null, so such parameters add nothing to the where
				// text.
				default:
					return null;
			}
			return sb.ToString();
		}
		#endregion
	}
}
