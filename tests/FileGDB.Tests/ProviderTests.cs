/*
 * Tests the provider's ADO.NET-style objects over file geodatabases: connections, commands with
 * SQL text and GeoDataParameters, the data reader, the factory, data adapter and command builder,
 * and FileGDBException errors. Each test instance works on its own TestData copy. Connections a
 * test opens are kept in a list and closed in Dispose before the copy is deleted. Names runs a
 * query and returns its second column as sorted strings, so tests can compare sets of city names
 * without depending on row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DordeZa.Data;
using DordeZa.Data.FileGDBClient;
using DordeZa.Data.GeoDataClient;
using DordeZa.Data.GeoDataTypes;
using Proxies;
using Xunit;
using Path = System.IO.Path;

public class ProviderTests : IDisposable
{
    private readonly string m_data = TestData.Copy();
    /// <summary>
    /// Tests that get a connection from CreateGeodatabase, the factory or Clone add it here
    /// themselves.
    /// </summary>
    private readonly List<FileGDBConnection> m_connections = new List<FileGDBConnection>();

    public void Dispose()
    {
        m_connections.ForEach(c => c.Close());
        Directory.Delete(m_data, true);
    }

    private FileGDBConnection Open(string gdb)
    {
        FileGDBConnection connection = new FileGDBConnection("database=" + Path.Combine(m_data, gdb));
        connection.Open();
        m_connections.Add(connection);
        return connection;
    }

    /// <summary>
    /// Parameters are added as given, so a spatial or source-column parameter filters the rows.
    /// Sorting makes expected lists alphabetical.
    /// </summary>
    private static List<string> Names(FileGDBConnection connection, string sql, params GeoDataParameter[] parameters)
    {
        FileGDBCommand command = new FileGDBCommand(sql, connection);
        foreach (GeoDataParameter parameter in parameters)
            command.Parameters.Add(parameter);
        List<string> names = new List<string>();
        using (DbDataReaderScope reader = new DbDataReaderScope(command))
            while (reader.Reader.Read())
                names.Add(reader.Reader[1].ToString());
        names.Sort();
        return names;
    }

    /// <summary>
    /// Closes the reader when the using block ends, even if reading throws.
    /// </summary>
    private sealed class DbDataReaderScope : IDisposable
    {
        public readonly FileGDBDataReader Reader;
        public DbDataReaderScope(FileGDBCommand command) { Reader = (FileGDBDataReader)command.ExecuteReader(); }
        public void Dispose() { Reader.Close(); }
    }

    [Fact]
    public void AttributeQueryReturnsTheMatchingCitiesWithIntPopulationAndPointShape()
    {
        FileGDBConnection connection = Open("Querying.gdb");
        // TERM = 'City' leaves out towns such as Dieppe.
        FileGDBCommand command = new FileGDBCommand("Select Shape, NAME, Pop1996 from Cities WHERE TERM = 'City';", connection);
        FileGDBDataReader reader = (FileGDBDataReader)command.ExecuteReader();
        Dictionary<string, int> rows = new Dictionary<string, int>();
        while (reader.Read())
        {
            Assert.IsType<Point>(reader.GetShape());
            // Pop1996 is unboxed straight to int, so any other numeric type fails the test;
            // Dictionary.Add also throws on a duplicate name.
            rows.Add(reader["Name"].ToString(), (int)reader["Pop1996"]);
        }
        reader.Close();
        Assert.Equal(59313, rows["Moncton"]);
        Assert.DoesNotContain("Dieppe", rows.Keys);
        Assert.Equal(9, rows.Count);
    }

    [Fact]
    public void NextResultMovesToTheNextSelect()
    {
        // Two SELECTs split at the semicolon give two result sets, read in order through
        // NextResult.
        FileGDBCommand command = new FileGDBCommand("SELECT NAME FROM Cities WHERE TERM = 'Town'; select Pop1996, NAME from Cities where NAME = 'Bathurst'", Open("Querying.gdb"));
        FileGDBDataReader reader = (FileGDBDataReader)command.ExecuteReader();
        Assert.True(reader.Read());
        Assert.Equal("Dieppe", reader.GetString(0));
        Assert.False(reader.Read());
        Assert.True(reader.NextResult());
        Assert.True(reader.Read());
        // Pop1996 is column 0 because the second SELECT lists it first.
        Assert.Equal(13815, reader.GetInt32(0));
        Assert.False(reader.NextResult());
        reader.Close();
    }

    [Fact]
    public void SpatialParameterKeepsOnlyTheCitiesInTheBox()
    {
        Envelope box = new Envelope { XMin = -66, YMin = 46, XMax = -64, YMax = 48 };
        // The SQL has no placeholder for this parameter. SourceColumn and SpatialRelType make it
        // an intersects filter on Shape, keeping only cities inside X -66 to -64, Y 46 to 48.
        GeoDataSpatialParameter parameter = new GeoDataSpatialParameter
        {
            GeoDataType = GeoDataType.Geometry,
            SourceColumn = "Shape",
            SpatialRelType = SpatialRelType.SpatialRelIntersects,
            Value = box
        };
        Assert.Equal(new[] { "Bathurst", "Dieppe", "Miramichi", "Moncton" },
            Names(Open("Querying.gdb"), "Select OBJECTID, NAME from Cities", parameter));
    }

    [Fact]
    public void ExecuteSqlWalkGivesCountsSchemaTypesAndTypedValues()
    {
        FileGDBConnection connection = Open("ExecuteSQL.gdb");
        FileGDBCommand command = new FileGDBCommand("SELECT * FROM Cities WHERE TERM = 'City'", connection);
        // A SELECT run as a non-query returns -1, and the same command can still be executed as a
        // reader.
        Assert.Equal(-1, command.ExecuteNonQuery());
        FileGDBDataReader reader = (FileGDBDataReader)command.ExecuteReader();
        DataTable schema = reader.GetSchemaTable();
        Dictionary<string, DataRow> columns = schema.Rows.Cast<DataRow>().ToDictionary(r => (string)r["ColumnName"]);
        Assert.Equal(typeof(int), columns["OBJECTID"]["DataType"]);
        Assert.True((bool)columns["OBJECTID"]["IsUnique"] && (bool)columns["OBJECTID"]["IsAutoIncrement"]);
        // NAME is typed as GeoDataString in the schema, while GetString still returns plain text.
        Assert.Equal(typeof(GeoDataString), columns["NAME"]["DataType"]);
        Assert.Equal(typeof(Point), columns["Shape"]["DataType"]);
        // RowCount counts the whole table regardless of WHERE, which is why the last check expects
        // strictly fewer rows read than this.
        long total = ((ITableInfo)reader).RowCount;
        Assert.Equal("Cities", ((ITableInfo)reader).TableName);
        Assert.True(reader.HasRows);
        int read = 0;
        while (reader.Read())
        {
            read++;
            Assert.True(reader.GetInt32(reader.GetOrdinal("OBJECTID")) > 0);
            Assert.Equal("City", reader.GetString(reader.GetOrdinal("TERM")));
            Assert.Equal(reader.GetString(reader.GetOrdinal("NAME")), reader.GetFileGDBString(reader.GetOrdinal("NAME")).Value);
        }
        reader.Close();
        Assert.True(read > 0 && read < total);
        Assert.Equal("City", new FileGDBCommand("SELECT TERM FROM Cities WHERE TERM = 'City'", connection).ExecuteScalar().ToString());
    }

    [Fact]
    public void InsertUpdateAndDeleteCommandsWithParametersChangeLaterQueries()
    {
        FileGDBConnection connection = Open("Querying.gdb");
        FileGDBCommand insert = new FileGDBCommand("INSERT INTO Cities (NAME, TERM, Pop1996, Shape) VALUES (@name, 'Town', 4000, @shape);", connection);
        insert.Parameters.Add(new GeoDataParameter("@name", new GeoDataString("Sackville")));
        insert.Parameters.Add(new GeoDataParameter("@shape", new Point(-64.37, 45.90)));
        Assert.Equal(1, insert.ExecuteNonQuery());
        Assert.Contains("Sackville", Names(connection, "select OBJECTID, NAME from Cities where TERM = 'Town'"));

        FileGDBCommand update = new FileGDBCommand("UPDATE Cities SET TERM = @term, Pop1996 = 5000 WHERE NAME = @name;", connection);
        update.Parameters.Add(new GeoDataParameter("@term", "City"));
        update.Parameters.Add(new GeoDataParameter("@name", "Sackville"));
        Assert.Equal(1, update.ExecuteNonQuery());
        // The result is compared as a boxed object, so it must come back as an int 5000, not a
        // long or short.
        Assert.Equal(5000, new FileGDBCommand("Select Pop1996 from Cities where NAME = 'Sackville'", connection).ExecuteScalar());

        // This DELETE form puts the condition before FROM; the ordinary DELETE FROM ... WHERE form
        // is tested further down.
        FileGDBCommand delete = new FileGDBCommand("DELETE NAME = @name FROM Cities;", connection);
        delete.Parameters.Add(new GeoDataParameter("@name", "Sackville"));
        Assert.Equal(1, delete.ExecuteNonQuery());
        Assert.DoesNotContain("Sackville", Names(connection, "select OBJECTID, NAME from Cities"));
    }

    [Fact]
    public void PolylineKeepsItsPartsThroughInsertAndRead()
    {
        FileGDBConnection connection = FileGDBConnection.CreateGeodatabase(Path.Combine(m_data, "Lines.gdb"));
        m_connections.Add(connection);
        connection.CreateTable(File.ReadAllText(Path.Combine(m_data, "TableSchema", "Streets.xml")), "");
        Polyline line = new Polyline();
        // Each array is flat X, Y pairs: the first part is (0,0), (1,1), (2,0), the second (5,5),
        // (6,7).
        foreach (double[] part in new[] { new[] { 0.0, 0, 1, 1, 2, 0 }, new[] { 5.0, 5, 6, 7 } })
        {
            DordeZa.Data.GeoDataTypes.Path path = new DordeZa.Data.GeoDataTypes.Path();
            for (int i = 0; i < part.Length; i += 2)
                path.Add(new Point(part[i], part[i + 1]));
            line.Add(path);
        }
        FileGDBCommand insert = new FileGDBCommand("INSERT INTO Streets (NAME, Shape) VALUES ('Main', @shape)", connection);
        insert.Parameters.Add(new GeoDataParameter("@shape", line));
        insert.ExecuteNonQuery();
        Polyline read = Assert.IsType<Polyline>(new FileGDBCommand("Select Shape from Streets", connection).ExecuteScalar());
        // The parts still hold 3 and 2 points, and Points lists all five in order, so X runs 0, 1,
        // 2, 5, 6 and the fifth point's Y is 7.
        Assert.Equal(new[] { 3, 2 }, read.Paths.Select(p => p.Points.Count));
        Assert.Equal(new[] { 0.0, 1, 2, 5, 6 }, read.Points.Select(p => p.X));
        Assert.Equal(7, read.Points[4].Y);
        // No spatial reference was set on the inserted Polyline, so this WKID comes from the table
        // built from Streets.xml.
        Assert.Equal(4326, read.SpatialRef.WKID);
    }

    [Fact]
    public void SchemaEditsThroughTheReaderAreInTheTableDefinition()
    {
        FileGDBConnection connection = Open("Querying.gdb");
        FileGDBDataReader reader = (FileGDBDataReader)new FileGDBCommand("Select * from Cities", connection).ExecuteReader();
        // Edits go through the open reader: add a short Rank field, change only its alias, drop
        // TERM, index Rank, and make Rank the subtype field.
        reader.AddField(new Field { Name = "Rank", Type = esriFieldType.esriFieldTypeSmallInteger, IsNullable = true, AliasName = "R", DefaultValue = (short)1 });
        reader.AlterField(new Field { Name = "Rank", Type = esriFieldType.esriFieldTypeSmallInteger, IsNullable = true, AliasName = "Rank alias" });
        reader.DeleteField("TERM");
        reader.AddIndex(new Index { Name = "RankIdx", Fields = new Fields { FieldArray = new[] { new Field { Name = "Rank" } } } });
        // With only this subtype, code 7 is also what the definition reports as the default
        // subtype code.
        reader.EnableSubtypes("Rank", new Subtype { SubtypeName = "Big", SubtypeCode = 7 });
        reader.Close();

        // A fresh reader after Close shows the definition with all five edits applied.
        DETable definition = ((FileGDBDataReader)new FileGDBCommand("Select * from Cities", connection).ExecuteReader()).TableDefinition;
        Assert.Equal("Rank alias", definition.Fields.FieldArray.Single(f => f.Name == "Rank").AliasName);
        Assert.DoesNotContain(definition.Fields.FieldArray, f => f.Name == "TERM");
        Assert.Contains(definition.Indexes.IndexArray, i => i.Name == "RankIdx");
        Assert.Equal("Rank", definition.SubtypeFieldName);
        Assert.Equal(7, definition.DefaultSubtypeCode);
        Assert.Equal("Big", definition.Subtypes.Single().SubtypeName);
    }

    [Fact]
    public void ProviderFactoryObjectsWorkTogether()
    {
        FileGDBProviderFactory factory = new FileGDBProviderFactory();
        System.Data.Common.DbConnection connection = factory.CreateConnection();
        // The factory returns plain Db types; casting back to the provider types reaches
        // GeoDataType, the GeoDataSet fill and the command builder.
        connection.ConnectionString = "Database=" + Path.Combine(m_data, "Querying.gdb");
        connection.Open();
        m_connections.Add((FileGDBConnection)connection);
        System.Data.Common.DbCommand command = factory.CreateCommand();
        command.Connection = connection;
        command.CommandText = "Select * from Cities";
        System.Data.Common.DbParameter parameter = factory.CreateParameter();
        parameter.ParameterName = "@name";
        // The parameter is not named in the SQL; SourceColumn NAME with value Moncton filters
        // rows, so Fill loads one row into the first feature class.
        parameter.SourceColumn = "NAME";
        ((GeoDataParameter)parameter).GeoDataType = GeoDataType.String;
        parameter.Value = "Moncton";
        command.Parameters.Add(parameter);
        FileGDBDataAdapter adapter = (FileGDBDataAdapter)factory.CreateDataAdapter();
        adapter.SelectCommand = command;
        GeoDataSet dataSet = new GeoDataSet();
        adapter.Fill(dataSet);
        Assert.Equal("Moncton", dataSet.FeatureClasses[0].Rows.Cast<DataRow>().Single()["NAME"].ToString());
        int all = Names((FileGDBConnection)connection, "select OBJECTID, NAME from Cities").Count;

        FileGDBCommandBuilder builder = (FileGDBCommandBuilder)factory.CreateCommandBuilder();
        builder.DataAdapter = adapter;
        // The builder derives a DELETE from the adapter's select; Update then sends the row marked
        // deleted, leaving one row fewer.
        adapter.DeleteCommand = builder.GetDeleteCommand();
        dataSet.FeatureClasses[0].Rows[0].Delete();
        adapter.Update(dataSet.FeatureClasses[0]);
        Assert.Equal(all - 1, Names((FileGDBConnection)connection, "select OBJECTID, NAME from Cities").Count);
    }

    [Fact]
    public void ErrorsComeAsFileGDBExceptionsWithTheApiCode()
    {
        // A path that does not exist fails in Open, not in the constructor.
        FileGDBException missing = Assert.Throws<FileGDBException>(() => new FileGDBConnection("Database=" + Path.Combine(m_data, "Nowhere.gdb")).Open());
        Assert.Equal(-2147024893, missing.ErrorCode);
        // The first entry in Errors repeats the exception's own code.
        Assert.Equal(missing.ErrorCode, missing.Errors[0].ErrorCode);
        Assert.False(string.IsNullOrEmpty(missing.Message));

        FileGDBConnection connection = Open("Querying.gdb");
        // An unknown table and an unknown column both fail when the reader is executed.
        Assert.Throws<FileGDBException>(() => new FileGDBCommand("Select * from Towns", connection).ExecuteReader());
        Assert.Throws<FileGDBException>(() => new FileGDBCommand("Select * from Cities where NOSUCH = 1", connection).ExecuteReader());
        // A connection string without a key and value fails in the constructor; any exception type
        // passes.
        Assert.ThrowsAny<Exception>(() => new FileGDBConnection("Database"));
    }

    [Fact]
    public void InsertUpdateAndDeleteInTheirOrdinaryFormsChangeTheRowsTheyName()
    {
        FileGDBConnection connection = Open("Querying.gdb");
        int all = Names(connection, "select OBJECTID, NAME from Cities").Count;
        // With no column list, values follow the order shape, name, population, term. The
        // parentheses inside the quoted name must not be read as syntax.
        FileGDBCommand insert = new FileGDBCommand("INSERT INTO Cities VALUES (@shape, 'Sackville (NB)', 5000, 'Town')", connection);
        insert.Parameters.Add(new GeoDataParameter("@shape", new Point(-64.37, 45.90)));
        Assert.Equal(1, insert.ExecuteNonQuery());
        Assert.Equal("Town", new FileGDBCommand("Select TERM from Cities where NAME = 'Sackville (NB)'", connection).ExecuteScalar().ToString());

        // The comma inside the quoted new name must not split the SET list; only the Saint John
        // row changes.
        Assert.Equal(1, new FileGDBCommand("UPDATE Cities SET NAME = 'Saint John, NB', Pop1996 = 1 WHERE NAME = 'Saint John'", connection).ExecuteNonQuery());
        Assert.Equal(1, new FileGDBCommand("Select Pop1996 from Cities where NAME = 'Saint John, NB'", connection).ExecuteScalar());
        Assert.Equal(1, new FileGDBCommand("DELETE FROM Cities WHERE NAME = 'Moncton'", connection).ExecuteNonQuery());
        Assert.DoesNotContain("Moncton", Names(connection, "select OBJECTID, NAME from Cities"));
        // Without WHERE every row changes: one insert and one delete bring the table back to its
        // starting count N, so N is returned.
        Assert.Equal(all, new FileGDBCommand("UPDATE Cities SET TERM = 'Place'", connection).ExecuteNonQuery());
        Assert.Equal(all, Names(connection, "select OBJECTID, NAME from Cities where TERM = 'Place'").Count);
    }

    [Fact]
    public void CommandFromAContainerTakesParameters()
    {
        FileGDBCommand command = new FileGDBCommand(new System.ComponentModel.Container());
        command.Connection = Open("Querying.gdb");
        command.CommandText = "Select NAME from Cities";
        // An unnamed parameter with a SourceColumn filters on NAME, so the scalar is Bathurst.
        command.Parameters.Add(new GeoDataParameter { SourceColumn = "NAME", GeoDataType = GeoDataType.String, Value = "Bathurst" });
        Assert.Equal("Bathurst", command.ExecuteScalar().ToString());
        // CommandType was never set and reads as Text.
        Assert.Equal(CommandType.Text, command.CommandType);
    }

    [Fact]
    public void GetBytesAndGetCharsCopyPartOfAStringAtTheBufferOffset()
    {
        FileGDBDataReader reader = (FileGDBDataReader)new FileGDBCommand("Select NAME from Cities where NAME = 'Moncton'", Open("Querying.gdb")).ExecuteReader();
        Assert.True(reader.Read());
        byte[] bytes = new byte[6];
        // GetBytes works on the UTF-16 little-endian bytes of Moncton. Field offset 2 skips M, and
        // the 4 bytes of o and n land at buffer indexes 2 to 5, leaving 0 and 1 untouched.
        Assert.Equal(4, reader.GetBytes(0, 2, bytes, 2, 4));
        Assert.Equal(new byte[] { 0, 0, (byte)'o', 0, (byte)'n', 0 }, bytes);
        char[] chars = new char[5];
        // GetChars counts in characters: from offset 1 it copies o, n, c into chars[2] to chars[4]
        // and returns 3.
        Assert.Equal(3, reader.GetChars(0, 1, chars, 2, 3));
        Assert.Equal(new[] { '\0', '\0', 'o', 'n', 'c' }, chars);
        reader.Close();
    }

    [Fact]
    public void ACloneOfAnOpenConnectionQueriesAndDisposeCloses()
    {
        FileGDBConnection connection = Open("Querying.gdb");
        FileGDBConnection clone = (FileGDBConnection)connection.Clone();
        m_connections.Add(clone);
        // Disposing the original closes it, but the clone stays open and can still query.
        connection.Dispose();
        Assert.Equal(ConnectionState.Closed, connection.State);
        Assert.Equal("Moncton", new FileGDBCommand("Select NAME from Cities where NAME = 'Moncton'", clone).ExecuteScalar().ToString());
    }
}
