using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using DordeZa.Data.GeoDataTypes;

namespace DordeZa.Data.FileGDBClient
{
	/// <summary>
	/// Runs INSERT, UPDATE and DELETE statements against the geodatabase; a name in the text that
	/// matches one of the command's parameters stands for that parameter's value.
	/// </summary>
	public partial class FileGDBCommand
	{
		private int m_rowsAffected;

		/// <summary>
		/// Runs the inserts, updates and deletes of the text and returns the rows they changed;
		/// a text of selects only changes nothing and gives -1.
		/// </summary>
		public override int ExecuteNonQuery()
		{
			if( m_pConnection == null ||
				m_pConnection.State != ConnectionState.Open )
				throw new System.InvalidOperationException("Connection must valid and open");
			SQLParser parser = new SQLParser(m_pCommandText);
			parser.Parse();
			m_rowsAffected = -1;
			foreach (StatementType sType in new StatementType[] { StatementType.Insert, StatementType.Update, StatementType.Delete })
			{
				if (parser.GetSQLCount(sType) > 0)
				{
					m_rowsAffected = Math.Max(m_rowsAffected, 0);
					this.TransferChanges(m_pConnection.GetWorkspacePtr(), parser.GetStatementsByType(sType), sType);
				}
			}
			return m_rowsAffected;
		}

		/// <summary>
		/// The first column of the first row, or null when there is no row.
		/// </summary>
		public override object ExecuteScalar()
		{
			DbDataReader reader = this.ExecuteReader();
			try
			{
				return reader.Read() ? reader.GetValue(0) : null;
			}
			finally
			{
				reader.Close();
			}
		}

		internal unsafe void TransferInserts(IntPtr wsPtr, ArrayList pAL)
		{
			FileGDBAPI.Geodatabase* pGDB = (FileGDBAPI.Geodatabase*)wsPtr.ToPointer();
			foreach (SQLStatement statement in pAL)
			{
				FileGDBAPI.Table* pTable = FileGDBGlue.OpenTable(pGDB, statement.m_pTables);
				try
				{
					FileGDBAPI.Row* pRow;
					FileGDBGlue.Check(pTable->CreateRowObject(out pRow));
					try
					{
						Proxies.DETable definition = GdbInterop.GetDETable(pTable);
						SetValues(definition, pRow, statement.m_pColumns == null ? FieldNames(definition) : SplitList(statement.m_pColumns), SplitList(statement.m_pParameters));
						FileGDBGlue.Check(pTable->Insert(pRow));
						m_rowsAffected++;
					}
					finally
					{
						FileGDBGlue.DestroyRow(pRow);
					}
				}
				finally
				{
					FileGDBGlue.ReleaseTable(pGDB, pTable);
				}
			}
		}

		internal void TransferUpdates(IntPtr wsPtr, ArrayList pAL)
		{
			foreach (SQLStatement statement in pAL)
			{
				ChangeRows(wsPtr, statement.m_pTables, statement.m_pWhereClause, SplitList(statement.m_pColumns), SplitList(statement.m_pParameters));
			}
		}

		internal void TransferDeletes(IntPtr wsPtr, ArrayList pAL)
		{
			foreach (SQLStatement statement in pAL)
			{
				// The name = value pair before FROM and the clause after WHERE, either or both; with
				// neither, every row is deleted.
				string where = statement.m_pColumns.Length == 0 ? "" : statement.m_pColumns + " = " + statement.m_pParameters;
				if (statement.m_pWhereClause != null)
					where = where.Length == 0 ? statement.m_pWhereClause : where + " AND (" + statement.m_pWhereClause + ")";
				ChangeRows(wsPtr, statement.m_pTables, where, null, null);
			}
		}

		/// <summary>
		/// Sets the columns of every row the where clause finds and updates it, or deletes it when
		/// no columns are given.
		/// </summary>
		private unsafe void ChangeRows(IntPtr wsPtr, string tableName, string where, string[] columns, string[] values)
		{
			FileGDBAPI.Geodatabase* pGDB = (FileGDBAPI.Geodatabase*)wsPtr.ToPointer();
			FileGDBAPI.Table* pTable = FileGDBGlue.OpenTable(pGDB, tableName);
			FileGDBAPI.EnumRows* pCursor = null;
			try
			{
				FileGDBGlue.Check(pTable->Search("*", BindParameters(where), false, out pCursor));
				Proxies.DETable definition = columns == null ? null : GdbInterop.GetDETable(pTable);
				FileGDBAPI.Row* pRow;
				while (FileGDBGlue.Check(pCursor->Next(out pRow)) == 0 && pRow != null)
				{
					try
					{
						if (columns == null)
						{
							FileGDBGlue.Check(pTable->Delete(pRow));
						}
						else
						{
							SetValues(definition, pRow, columns, values);
							FileGDBGlue.Check(pTable->Update(pRow));
						}
						m_rowsAffected++;
					}
					finally
					{
						FileGDBGlue.DestroyRow(pRow);
					}
				}
			}
			finally
			{
				if (pCursor != null)
					FileGDBGlue.ReleaseCursor(pCursor);
				FileGDBGlue.ReleaseTable(pGDB, pTable);
			}
		}

		private unsafe void SetValues(Proxies.DETable definition, FileGDBAPI.Row* pRow, string[] columns, string[] values)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				Proxies.Field field = GdbInterop.GetField(definition, columns[i]);
				FileGDBGlue.SetFileGDBValue(pRow, columns[i], field == null ? null : field.GeometryDef, GetValue(values[i]));
			}
		}

		/// <summary>
		/// Splits a comma list, keeping commas inside quoted text; items come back trimmed.
		/// </summary>
		private static string[] SplitList(string list)
		{
			MatchCollection items = Regex.Matches(list, @"(?:'(?:[^']|'')*'|[^,])+");
			string[] result = new string[items.Count];
			for (int i = 0; i < items.Count; i++)
				result[i] = items[i].Value.Trim();
			return result;
		}

		/// <summary>
		/// The names of the table's fields in order, all but the OID, for an insert without a
		/// column list.
		/// </summary>
		private static string[] FieldNames(Proxies.DETable definition)
		{
			ArrayList names = new ArrayList();
			foreach (Proxies.Field field in definition.Fields.FieldArray)
				if (field.Type != Proxies.esriFieldType.esriFieldTypeOID)
					names.Add(field.Name);
			return (string[])names.ToArray(typeof(string));
		}

		/// <summary>
		/// The value of the parameter the token names, else the literal it holds: quoted text,
		/// NULL or a number.
		/// </summary>
		private object GetValue(string token)
		{
			DbParameter parameter = m_parameters[token];
			if (parameter != null)
				return parameter.Value;
			if (token.StartsWith("'"))
				return token.Substring(1, token.Length - 2).Replace("''", "'");
			if (string.Compare(token, "NULL", true) == 0)
				return null;
			int number;
			if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return number;
			return double.Parse(token, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes the values of the parameters named in a where clause into it as literals.
		/// </summary>
		private string BindParameters(string where)
		{
			return Regex.Replace(where, @"'(?:[^']|'')*'|@?\w+", delegate(Match match)
			{
				DbParameter parameter = match.Value.StartsWith("'") ? null : m_parameters[match.Value];
				return parameter == null ? match.Value : ToLiteral(parameter.Value);
			});
		}

		private static string ToLiteral(object value)
		{
			if (value == null || value == DBNull.Value)
				return "NULL";
			if (value is string || value is GeoDataString || value is GeoDataGuid || value is Guid)
				return "'" + value.ToString().Replace("'", "''") + "'";
			if (value is DateTime)
				return "#" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
