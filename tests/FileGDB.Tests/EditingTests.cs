/*
 * Tests that a file geodatabase connection, data adapter and command builder carry rows, keys,
 * shapes and edits between a geodatabase and GeoDataSet, GeoDataFeatureClass or plain DataTable
 * objects. xUnit builds a new instance for each test, so each test works on its own copy of the
 * test data: the constructor opens that copy, and Dispose closes the connection and removes it.
 * Scalar and Count query the database through fresh commands, so the asserts see what was written
 * rather than what the in-memory tables hold.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using DordeZa.Data;
using DordeZa.Data.FileGDBClient;
using DordeZa.Data.GeoDataTypes;
using Xunit;
using Path = System.IO.Path;

public class EditingTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so the copied folder exists by the time
    /// the connection string is built from it.
    /// </summary>
    private readonly string m_data = TestData.Copy();
    private readonly FileGDBConnection m_connection;
    private readonly FileGDBDataAdapter m_adapter;

    public EditingTests()
    {
        m_connection = new FileGDBConnection("database=" + Path.Combine(m_data, "Editing.gdb"));
        m_connection.Open();
        m_adapter = new FileGDBDataAdapter(new FileGDBCommand("Select * from cities", m_connection));
    }

    public void Dispose()
    {
        m_connection.Close();
        // Recursive delete removes the copied .gdb folder and everything in it after the
        // connection has been closed.
        Directory.Delete(m_data, true);
    }

    private object Scalar(string sql)
    {
        return new FileGDBCommand(sql, m_connection).ExecuteScalar();
    }

    private int Count(string sql)
    {
        // Reads every row to count it; the reader is closed before returning, but not if Read
        // throws.
        System.Data.Common.DbDataReader reader = new FileGDBCommand(sql, m_connection).ExecuteReader();
        int rows = 0;
        while (reader.Read())
            rows++;
        reader.Close();
        return rows;
    }

    private GeoDataFeatureClass Fill(GeoDataSet dataSet)
    {
        m_adapter.Fill(dataSet);
        // Assumes the adapter's single select produces exactly one feature class in the set.
        return dataSet.FeatureClasses[0];
    }

    [Fact]
    public void FillBuildsAFeatureClassWithRowsOidKeyAndShapes()
    {
        GeoDataFeatureClass cities = Fill(new GeoDataSet());
        Assert.Equal(Count("Select * from cities"), cities.Rows.Count);
        Assert.Equal("OBJECTID", cities.PrimaryKey.Single().ColumnName);
        Assert.Equal(4326, cities.SpatialRef.WKID);
        Assert.All(cities.Features.Cast<GeoDataFeature>(), f => Assert.IsType<Point>(f.Shape));
    }

    [Fact]
    public void BuilderSendsInsertsUpdatesAndDeletes()
    {
        GeoDataFeatureClass cities = Fill(new GeoDataSet());
        // The builder instance is dropped on purpose: the tests expect that constructing it on an
        // adapter is enough for Update to find insert, update and delete commands.
        new FileGDBCommandBuilder(m_adapter);
        GeoDataFeature cabazon = cities.NewFeature();
        cabazon["AREANAME"] = new GeoDataString("Cabazon");
        cabazon["CLASS"] = new GeoDataString("town");
        cabazon["POP2000"] = 2939;
        // No Shape is ever set on the new feature, which is why the later check expects DBNull for
        // its Shape.
        cities.Features.Add(cabazon);
        foreach (GeoDataFeature feature in cities.Features)
        {
            if (feature["AREANAME"].ToString() == "Apple Valley")
                feature["CLASS"] = new GeoDataString("city");
            else if (feature["AREANAME"].ToString() == "Hemet" || feature["AREANAME"].ToString() == "San Jacinto")
                feature.Delete();
        }
        m_adapter.Update(cities);

        Assert.Equal("town", Scalar("Select CLASS from cities where AREANAME = 'Cabazon'").ToString());
        // A feature inserted without a shape is stored with a null Shape.
        Assert.Equal(DBNull.Value, Scalar("Select Shape from cities where AREANAME = 'Cabazon'"));
        Assert.Equal("city", Scalar("Select CLASS from cities where AREANAME = 'Apple Valley'").ToString());
        Assert.Equal(0, Count("Select * from cities where AREANAME = 'Hemet' or AREANAME = 'San Jacinto'"));
    }

    [Fact]
    public void XmlCopyAndDiffGramInsertTheNewFeature()
    {
        GeoDataSet original = new GeoDataSet("TEST");
        GeoDataFeatureClass cities = Fill(original);
        StringWriter xml = new StringWriter();
        using (XmlWriter writer = XmlWriter.Create(xml))
            ((IXmlSerializable)original).WriteXml(writer);
        GeoDataSet copy = new GeoDataSet("TESTCopy");
        copy.ReadXml(XmlReader.Create(new StringReader(xml.ToString())));
        Assert.Equal(cities.SpatialRef.WKT, copy.FeatureClasses[0].SpatialRef.WKT);
        Assert.Equal(cities.GridSize, copy.FeatureClasses[0].GridSize);
        Assert.Equal(((Point)cities.Features[0].Shape).X, ((Point)copy.FeatureClasses[0].Features[0].Shape).X);

        GeoDataFeature added = cities.NewFeature();
        added["AREANAME"] = new GeoDataString("Cabazonkh");
        added["Shape"] = new Point(-116.78443, 33.919902);
        cities.Features.Add(added);
        StringWriter diffGram = new StringWriter();
        // The DiffGram carries row states, so the feature added to the original arrives in the
        // copy as an Added row.
        original.WriteXml(diffGram, XmlWriteMode.DiffGram);
        copy.ReadXml(XmlReader.Create(new StringReader(diffGram.ToString())), XmlReadMode.DiffGram);
        Assert.Equal(DataRowState.Added, copy.FeatureClasses[0].Rows.Cast<DataRow>().Single(r => r["AREANAME"].ToString() == "Cabazonkh").RowState);
        new FileGDBCommandBuilder(m_adapter);
        m_adapter.Update(copy.FeatureClasses[0]);
        Assert.Equal(1, Count("Select * from cities where AREANAME = 'Cabazonkh'"));
        // The original's row count includes the added feature, so equality here shows the update
        // inserted only that one row.
        Assert.Equal(cities.Rows.Count, Count("Select * from cities"));
    }

    [Fact]
    public void UpdateNeedsCommandsAndAnOidColumn()
    {
        GeoDataFeatureClass cities = Fill(new GeoDataSet());
        cities.Features.Add(cities.NewFeature());
        FileGDBDataAdapter noCommands = new FileGDBDataAdapter(new FileGDBCommand("Select * from cities", m_connection));
        // With no command builder the adapter has no insert command, so updating a table holding
        // an Added row must fail.
        Assert.ThrowsAny<Exception>(() => noCommands.Update(cities));

        FileGDBDataAdapter noOid = new FileGDBDataAdapter(new FileGDBCommand("Select AREANAME, CLASS from cities", m_connection));
        noOid.TableMappings.Add("cities", "Table");
        new FileGDBCommandBuilder(noOid);
        // The select omits OBJECTID, so even with a builder the update is expected to throw
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => noOid.Update(cities));
    }

    [Fact]
    public void BuilderCommandsHoldWhenTheOidColumnComesLast()
    {
        FileGDBDataAdapter adapter = new FileGDBDataAdapter(new FileGDBCommand("Select AREANAME, CLASS, POP2000, OBJECTID from cities", m_connection));
        GeoDataSet dataSet = new GeoDataSet();
        adapter.Fill(dataSet);
        GeoDataFeatureClass cities = dataSet.FeatureClasses[0];
        FileGDBCommandBuilder builder = new FileGDBCommandBuilder(adapter);
        // Spaces are removed first so that a column list ending in a trailing comma before the
        // closing parenthesis is caught whatever the spacing.
        Assert.DoesNotContain(",)", builder.GetInsertCommand().CommandText.Replace(" ", ""));
        foreach (DataRow row in cities.Rows)
            if (row["AREANAME"].ToString() == "Apple Valley")
                row["CLASS"] = new GeoDataString("city");
        adapter.Update(cities);
        Assert.Equal("city", Scalar("Select CLASS from cities where AREANAME = 'Apple Valley'").ToString());
    }

    [Fact]
    public void RefillAndFillSchemaOnAClosedConnectionOpenAndCloseIt()
    {
        GeoDataFeatureClass cities = Fill(new GeoDataSet());
        int rows = cities.Rows.Count;
        m_connection.Close();
        // Filling the same table again returns the row count without doubling the rows, and the
        // connection is left closed as it was found.
        Assert.Equal(rows, m_adapter.Fill(cities));
        Assert.Equal(rows, cities.Rows.Count);
        Assert.Equal(ConnectionState.Closed, m_connection.State);
        GeoDataFeatureClass schema = new GeoDataFeatureClass("cities", cities.SpatialRef, cities.GridSize);
        m_adapter.FillSchema(schema, SchemaType.Source);
        Assert.True(schema.Columns.Contains("AREANAME"));
        Assert.Equal(ConnectionState.Closed, m_connection.State);
    }

    [Fact]
    public void PlainDataTablesAndColumnMappingsTakeTheRowsAndRenamedColumns()
    {
        DataTable plain = new DataTable("Cities");
        m_adapter.Fill(plain);
        Assert.Equal(Count("Select * from cities"), plain.Rows.Count);
        Assert.IsType<Point>(plain.Rows[0]["Shape"]);
        // A second fill into a new, empty table returns the same number of rows.
        Assert.Equal(plain.Rows.Count, m_adapter.Fill(new DataTable("Copy")));

        FileGDBDataAdapter mapped = new FileGDBDataAdapter(new FileGDBCommand("Select * from cities", m_connection));
        // Source table cities maps to Towns, and its AREANAME column maps to TownName.
        mapped.TableMappings.Add("cities", "Towns").ColumnMappings.Add("AREANAME", "TownName");
        DataTable towns = new DataTable("Towns");
        towns.Columns.Add("TownName", typeof(GeoDataString));
        // Because TownName already exists and takes AREANAME's place, a mapped schema fill must
        // not add AREANAME but still adds the unmapped columns.
        mapped.FillSchema(towns, SchemaType.Mapped);
        Assert.False(towns.Columns.Contains("AREANAME"));
        Assert.True(towns.Columns.Contains("CLASS") && towns.Columns.Contains("POP2000"));
    }

    [Fact]
    public void FillSchemaKeepsPendingChangesAndAnUnmappedAdapterSendsThem()
    {
        GeoDataSet dataSet = new GeoDataSet();
        GeoDataFeatureClass cities = Fill(dataSet);
        DataRow appleValley = cities.Rows.Cast<DataRow>().Single(r => r["AREANAME"].ToString() == "Apple Valley");
        appleValley["CLASS"] = new GeoDataString("city");
        // Refreshing the schema must not accept or discard the pending edit, so the row stays
        // Modified.
        m_adapter.FillSchema(dataSet, SchemaType.Mapped, "Table");
        Assert.Equal(DataRowState.Modified, appleValley.RowState);

        // A separate adapter with no table mappings and a fresh builder still finds the table and
        // sends its pending change.
        FileGDBDataAdapter editor = new FileGDBDataAdapter(new FileGDBCommand("Select * from cities", m_connection));
        new FileGDBCommandBuilder(editor);
        editor.Update(cities);
        Assert.Equal("city", Scalar("Select CLASS from cities where AREANAME = 'Apple Valley'").ToString());
    }
}
