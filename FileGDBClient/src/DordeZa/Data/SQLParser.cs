/*
 * Breaks SQL command text into SELECT, INSERT, UPDATE and DELETE statements. For each one it keeps
 * the table, column list, values and where clause as plain strings in an SQLStatement. The
 * constructor strips NUL characters and ends the text with ';'. Parse then cuts the text at every
 * ';', picks a handler by the first word, and each handler appends to the list kept for its kind.
 * The getters read those lists back by kind and position, so they return data only after Parse has
 * run, and a second Parse call appends every statement again.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Data;

namespace DordeZa.Data
{
    /// <summary>
    /// One parsed statement. Columns and values are comma-separated text, not lists; for inserts
    /// and updates they line up by position, e.g. columns "a,b" with values "1,'x'". A select
    /// stores "" as its values.
    /// </summary>
    class SQLStatement
    {
        public String m_pTables;
        public String m_pColumns;
        public String m_pWhereClause;
        public String m_pParameters;
        public StatementType m_type;
    } 

    class SQLParser
    {

        /// <summary>
        /// One list per statement kind, in the order the statements appear in the text.
        /// GetStatementsByType hands out these lists themselves, so a caller's changes show up in
        /// later lookups.
        /// </summary>
        ArrayList m_insertList;
        ArrayList m_updateList;
        ArrayList m_deleteList;
        ArrayList m_selectList;

        string m_pCmdText;

        // Matches only where an even number of quotes follows, that is outside quoted text.
        const string OutsideQuotes = "(?=(?:[^']*'[^']*')*[^']*$)";
        // WHERE in any case, with a space on each side, outside quoted text.
        static readonly System.Text.RegularExpressions.Regex WhereKeyword = new System.Text.RegularExpressions.Regex(@"\sWHERE\s" + OutsideQuotes, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// A null text throws NullReferenceException from TrimEnd. An empty text stays empty and
        /// gets no ';', so Parse then finds no statement.
        /// </summary>
        public SQLParser(string pCmdText)
        {
            m_pCmdText = pCmdText.TrimEnd('\0').TrimStart('\0');
            if (m_pCmdText != null && m_pCmdText.Length > 0 && m_pCmdText[m_pCmdText.Length - 1] != ';')
            {
                m_pCmdText = m_pCmdText + ";";
            }
            m_insertList = new ArrayList();
            m_updateList = new ArrayList();
            m_deleteList = new ArrayList();
            m_selectList = new ArrayList();
        }

        public string CmdText
        {
            get
            {
                return m_pCmdText;
            }
            set
            {
                // Trimming with a null array removes white space. Unlike the constructor, the
                // setter strips no NULs and adds no ';', and it does not clear the lists. Parse
                // does not rely on a trailing ';', since it splits the text itself and puts ';'
                // back where its handlers need it.
                m_pCmdText = value.TrimEnd((char[])null);
                m_pCmdText = m_pCmdText.TrimStart((char[])null);
            }
        }

        /// <summary>
        /// Any other kind, such as Batch, counts as 0.
        /// </summary>
        public int GetSQLCount(StatementType sType)
        {
            int nCount;
            if (sType == StatementType.Select)
            {
                nCount = m_selectList.Count;
            }
            else if (sType == StatementType.Insert)
            {
                nCount = m_insertList.Count;
            }
            else if (sType == StatementType.Update)
            {
                nCount = m_updateList.Count;
            }
            else if (sType == StatementType.Delete)
            {
                nCount = m_deleteList.Count;
            }
            else
            {
                nCount = 0;
            }
            return nCount;
        }

        /// <summary>
        /// Returns the live list, not a copy; any other kind gives null.
        /// </summary>
        public ArrayList GetStatementsByType(StatementType sType)
        {
            if (sType == StatementType.Select)
            {
                return m_selectList;
            }
            if (sType == StatementType.Insert)
            {
                return m_insertList;
            }
            if (sType == StatementType.Update)
            {
                return m_updateList;
            }
            if (sType == StatementType.Delete)
            {
                return m_deleteList;
            }
            return null;
        }

        public string GetTables(StatementType sType, int index)
        {
            SQLStatement statement = null;
            if (sType == StatementType.Select)
            {
                // An index past the end returns null, but a negative index throws
                // ArgumentOutOfRangeException from the list.
                if (index >= m_selectList.Count)
                {
                    return null;
                }
                statement = m_selectList[index] as SQLStatement;
            }
            else if (sType == StatementType.Insert)
            {
                if (index >= m_insertList.Count)
                {
                    return null;
                }
                statement = m_insertList[index] as SQLStatement;
            }
            else if (sType == StatementType.Update)
            {
                if (index >= m_updateList.Count)
                {
                    return null;
                }
                statement = m_updateList[index] as SQLStatement;
            }
            else if (sType == StatementType.Delete)
            {
                if (index >= m_deleteList.Count)
                {
                    return null;
                }
                statement = m_deleteList[index] as SQLStatement;
            }
            // For a kind other than the four, statement is still null and this throws
            // NullReferenceException.
            return new string(statement.m_pTables.ToCharArray());
        }

        public string GetColumns(StatementType sType, int index)
        {
            SQLStatement statement = null;
            // Unlike GetTables there is no bounds check, so an index outside the range throws
            // ArgumentOutOfRangeException.
            if (sType == StatementType.Select)
            {
                statement = m_selectList[index] as SQLStatement;
            }
            else if (sType == StatementType.Insert)
            {
                statement = m_insertList[index] as SQLStatement;
            }
            else if (sType == StatementType.Update)
            {
                statement = m_updateList[index] as SQLStatement;
            }
            else if (sType == StatementType.Delete)
            {
                statement = m_deleteList[index] as SQLStatement;
            }
            // An insert without a column list stores null, which throws here.
            return new string(statement.m_pColumns.ToCharArray());
        }

        public string GetWhereClause(StatementType sType, int index)
        {
            SQLStatement statement = null;
            if (sType == StatementType.Select)
            {
                statement = m_selectList[index] as SQLStatement;
            }
            else if (sType == StatementType.Insert)
            {
                statement = m_insertList[index] as SQLStatement;
            }
            else if (sType == StatementType.Update)
            {
                statement = m_updateList[index] as SQLStatement;
            }
            else if (sType == StatementType.Delete)
            {
                statement = m_deleteList[index] as SQLStatement;
            }
            string str;
            // Select, update and delete statements set a where clause; for inserts, and for statements
            // without one, this returns null.
            if (statement.m_pWhereClause != null)
            {
                // An update without WHERE stores "" instead of null, so it comes back here as an
                // empty string.
                str = new string(statement.m_pWhereClause.ToCharArray());
            }
            else
            {
                str = null;
            }
            return str;
        }

        /// <summary>
        /// IndexerName makes the indexer appear as Parameters instead of Item to languages that
        /// call it by name. It returns the values text: an insert's value list, an update's
        /// comma-joined values, a delete's text after '=', and "" for a select.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Parameters")]
        public string this[StatementType sType, int index]
        {
            get
            {
                SQLStatement statement = null;
                if (sType == StatementType.Select)
                {
                    statement = m_selectList[index] as SQLStatement;
                }
                else if (sType == StatementType.Insert)
                {
                    statement = m_insertList[index] as SQLStatement;
                }
                else if (sType == StatementType.Update)
                {
                    statement = m_updateList[index] as SQLStatement;
                }
                else if (sType == StatementType.Delete)
                {
                    statement = m_deleteList[index] as SQLStatement;
                }
                return new string(statement.m_pParameters.ToCharArray());
            }
        } 
         
        /// <summary>
        /// Splits the text at each ';' and files every statement by its first keyword, in any case.
        /// A statement of any other kind throws.
        /// </summary>
        public void Parse()
        {
            // Every ';' ends a statement, even one inside quoted text. Empty pieces, such as the
            // one after the last ';', are skipped.
            foreach (string text in m_pCmdText.Split(';'))
            {
                string statement = text.Trim();
                if (statement.Length == 0)
                {
                    continue;
                }
                // Example: "update T set a=1" gives keyword "UPDATE". The handlers below, however,
                // search for "INSERT INTO ", "UPDATE ", " SET ", "DELETE " and "FROM" in capitals,
                // so only SELECT is read in any case throughout.
                string keyword = statement.Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
                if (keyword == "SELECT")
                {
                    ParseSelect(statement);
                }
                else if (keyword == "INSERT")
                {
                    // Trim removed the ';'. It is put back because these handlers end the
                    // statement at the first ';', while the SELECT pattern ends at $ and gets the
                    // text without it.
                    ParseInsert(statement + ";");
                }
                else if (keyword == "UPDATE")
                {
                    ParseUpdate(statement + ";");
                }
                else if (keyword == "DELETE")
                {
                    ParseDelete(statement + ";");
                }
                else
                {
                    throw new InvalidOperationException("Unsupported SQL statement: " + statement);
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // ParseSelect
        // format: [tag_select] columns [tag_from] table [[tag_where] clause], keywords in any case
        void ParseSelect(string pSelectCmd)
        {
            // Example: "select a, b from Roads where x = 1" gives columns "a, b", table "Roads"
            // and where "x = 1". Columns end at the first FROM and the table is one token without
            // spaces. Everything after WHERE, ORDER BY included, becomes the where clause. A table
            // followed by anything but WHERE or the end, such as an alias, fails the match.
            // Singleline lets the text span lines.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(pSelectCmd,
                @"^SELECT\s+(?<columns>.+?)\s+FROM\s+(?<table>[^\s;]+)(\s+WHERE\s+(?<where>.+))?$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new InvalidOperationException("Invalid SELECT statement: " + pSelectCmd);
            }
            SQLStatement pSQL = new SQLStatement();
            pSQL.m_pColumns = match.Groups["columns"].Value.Trim();
            pSQL.m_pTables = match.Groups["table"].Value;
            pSQL.m_pWhereClause = match.Groups["where"].Success ? match.Groups["where"].Value.Trim() : null;
            // Set to "" so the Parameters indexer returns an empty string for a select instead of
            // throwing.
            pSQL.m_pParameters = "";
            pSQL.m_type = StatementType.Select;
            m_selectList.Add(pSQL);
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // ParseInsert
        // format: [Tag_Insert] ... ([Tag_Fields] ...) VALUES ... ([TAG_Values] ...)
        void ParseInsert(string pInsertCmd)
        {
            int nParenPos;
            SQLStatement pSQL;
            int nStart, nEnd, nTableEnd, nValuesPos;
            string pTables = null;
            string pColumns = null;
            string pParameters = null;
            pSQL = null;
            // The statement must contain "INSERT INTO " in capitals with one space after INTO. 12
            // is that text's length, so nStart lands on the table name.
            nStart = pInsertCmd.IndexOf("INSERT INTO ", 0);
            nStart = nStart + 12;
            nTableEnd = -1;
            nParenPos = pInsertCmd.IndexOf("(");
            nValuesPos = pInsertCmd.IndexOf("VALUES");
            // The table ends at whichever of '(' and VALUES comes first. Example: in "INSERT INTO
            // T (a,b) VALUES (1,2);" '(' is at 14 and VALUES at 20, so the table is "T", columns
            // "a,b" and values "1,2". In "INSERT INTO T VALUES (1,2);" VALUES at 14 comes before
            // '(' at 21, so there is no column list. With no '(' at all, nTableEnd is -1 and
            // Substring throws.
            if (nParenPos > nValuesPos)
            {
                nTableEnd = nValuesPos;
            }
            else
            {
                nTableEnd = nParenPos;
            }
            pTables = pInsertCmd.Substring(nStart, nTableEnd - nStart);
            pTables = pTables.Trim();
            nEnd = -1;
            pColumns = null;
            // A column list is read only when '(' comes before VALUES. Without one, pColumns stays
            // null and the values fill the table's fields in order.
            if (nTableEnd != nValuesPos)
            {
                nEnd = pInsertCmd.IndexOf(")", nParenPos);
                pColumns = pInsertCmd.Substring(nParenPos + 1, (nEnd - nParenPos) - 1);
            }
            // The value list runs from the first '(' after VALUES to the last ')', so a ')' inside a
            // value stays in it.
            nParenPos = pInsertCmd.IndexOf("(", nValuesPos);
            nEnd = pInsertCmd.LastIndexOf(")");
            pParameters = pInsertCmd.Substring(nParenPos + 1, (nEnd - nParenPos) - 1);
            pSQL = new SQLStatement();
            pSQL.m_pColumns = pColumns == null ? null : pColumns.Trim();
            pSQL.m_pTables = pTables.Trim();
            pSQL.m_type = StatementType.Insert;
            pSQL.m_pParameters = pParameters.Trim();
            m_insertList.Add(pSQL);
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // ParseUpdate
        // format: [Tag_Update] ... [Tag_Set] ([Tag_Fields] ... = [Tag_Values] ...[Tag_Where] 
        void ParseUpdate(string pUpdateCmd)
        {
            string pIncompleteField;
            SQLStatement pSQL;
            int nStart;
            string pWhereClause;
            int nEnd, nCount;
            System.Text.StringBuilder pColumns, pParameters;
            int nValue, nWhereClausePos;
            string[] pSetCommands;
            string pFieldtext;
            int i, nSetPos, nParamPos;
            string pTables, pTemp, pSeparator;

            pTables = null;
            pSeparator = null;
            pSetCommands = null;
            pWhereClause = null;
            pColumns = null;
            pParameters = null;
            pIncompleteField = null;
            pSQL = null;

            nStart = pUpdateCmd.IndexOf("UPDATE ", 0);
            // strlen of 'UPDATE ' 
            nStart = nStart + 7;//the 7 being the length of update

            // " SET " needs a space on each side and is case-sensitive. WHERE is found in any case
            // outside quoted text; without one the assignments run up to the ending ';' and the
            // where clause is empty, so every row is updated.
            nSetPos = pUpdateCmd.IndexOf(" SET ");//posn of SET

            System.Text.RegularExpressions.Match pWhere = WhereKeyword.Match(pUpdateCmd);
            // The match starts at the white space before WHERE, so nEnd marks the end of the
            // assignments; with no WHERE the first ';' does.
            nEnd = pWhere.Success ? pWhere.Index : pUpdateCmd.IndexOf(";");//posn of where
            nParamPos = nSetPos + 5;

            // Example: in "UPDATE T SET a = 1, b = 'x,y' WHERE id = 3;" nStart is 7 and nSetPos 8,
            // so the table is "T". nParamPos, 5 past nSetPos, is 13, the start of "a = 1".
            pTables = pUpdateCmd.Substring(nStart, nSetPos - nStart);//the tables

            pFieldtext = pUpdateCmd.Substring(nParamPos, nEnd - nParamPos);//the param text
            pSeparator = ",";
            // Only commas outside quoted text split, so a value such as 'a,b' stays whole.
            pSetCommands = System.Text.RegularExpressions.Regex.Split(pFieldtext, pSeparator + OutsideQuotes);//split up the commands

            nCount = pSetCommands.Length;
            pTemp = null;
            pColumns = new System.Text.StringBuilder();
            pParameters = new System.Text.StringBuilder();

            nValue = -1;
            pIncompleteField = null;
            for (i = 0; i < nCount; ++i)
            {
                pTemp = pSetCommands[i];

                // Only the first '=' splits, so a value like 'p=q' stays whole. An assignment
                // without '=' makes Substring throw.
                nValue = pTemp.IndexOf("=");

                pIncompleteField = pTemp.Substring(0, nValue);
                pIncompleteField = pIncompleteField.Trim();
                pColumns.Append(pIncompleteField);

                pIncompleteField = pTemp.Substring(nValue + 1);
                pIncompleteField = pIncompleteField.Trim();
                pParameters.Append(pIncompleteField);

                // Columns and values are joined with a bare ',' after trimming, so the example
                // gives columns "a,b" and values "1,'x,y'".
                if (i != (nCount - 1))
                {
                    pColumns.Append(",");
                    pParameters.Append(",");
                }
            }

            // format: [tag_update] ... [tag_set] ([tag_field] ... = [tag_value] ... ) [tag_where] ...
            nWhereClausePos = pUpdateCmd.IndexOf(";");
            // 7 skips the matched white space, WHERE and the one white space after it, leaving "id
            // = 3" in the example. The clause runs to the first ';', which the split in Parse
            // makes the statement's last character.
            pWhereClause = pWhere.Success ? pUpdateCmd.Substring(nEnd + 7, nWhereClausePos - (nEnd + 7)) : "";

            pSQL = new SQLStatement();
            pSQL.m_pColumns = pColumns.ToString().Trim();
            pSQL.m_pTables = pTables.Trim();
            pSQL.m_type = StatementType.Update;
            pSQL.m_pParameters = pParameters.ToString().Trim();
            pSQL.m_pWhereClause = pWhereClause;
            m_updateList.Add(pSQL);

        }

        /////////////////////////////////////////////////////////////////////////////////////
        // ParseDelete
        // format: [tag_delete] ... [tag_from] ... [tag_where]
        void ParseDelete(string pDeleteCmd)
        {

            SQLStatement pSQL;
            int nStart;
            int nEnd;
            string pWhereClause, pParamClause;
            pParamClause = null;
            pWhereClause = null;
            pSQL = null;

            nStart = pDeleteCmd.IndexOf("DELETE ");
            // The text between "DELETE " and "FROM" may hold a name=value pair, as in "DELETE
            // OBJECTID=1 FROM T"; in an ordinary "DELETE FROM T WHERE ..." it is empty.
            nStart = nStart + 7;
            // The first "FROM" in capitals is taken; 5 past it skips "FROM " to reach the table.
            nEnd = pDeleteCmd.IndexOf("FROM");
            int nSemicolon = pDeleteCmd.IndexOf(";");
            // The text after "FROM " up to the first ';' is the table, then any WHERE and its
            // clause, found as in ParseUpdate.
            pWhereClause = pDeleteCmd.Substring(nEnd + 5, (nSemicolon - (nEnd + 5)));
            pWhereClause = pWhereClause.Trim();
            pParamClause = pDeleteCmd.Substring(nStart, nEnd - nStart);
            // Example: "DELETE FROM Roads WHERE id = 3;" leaves "Roads WHERE id = 3" in
            // pWhereClause here, despite its name. The match at 5 splits it into table "Roads" and
            // clause "id = 3", with 7 past the match skipping " WHERE ".
            System.Text.RegularExpressions.Match pWhere = WhereKeyword.Match(pWhereClause);

            // With no '=' between DELETE and FROM, as in the example, columns and values are ""
            // rather than null.
            int nValue = pParamClause.IndexOf("=");
            string pColumns = nValue < 0 ? "" : pParamClause.Substring(0, nValue);
            string pParameters = nValue < 0 ? "" : pParamClause.Substring(nValue + 1);
            pSQL = new SQLStatement();
            pSQL.m_pColumns = pColumns.Trim();
            pSQL.m_pTables = (pWhere.Success ? pWhereClause.Substring(0, pWhere.Index) : pWhereClause).Trim();
            // A delete without WHERE keeps null here, while an update without one stores "".
            pSQL.m_pWhereClause = pWhere.Success ? pWhereClause.Substring(pWhere.Index + 7).Trim() : null;
            pSQL.m_type = StatementType.Delete;
            pSQL.m_pParameters = pParameters.Trim();
            m_deleteList.Add(pSQL);
        }

    }
}
