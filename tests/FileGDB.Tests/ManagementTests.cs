/*
 * Exercises FileGDBConnection's management calls against a private copy of the sample data. The
 * field initializer makes the copy and Dispose deletes it, and xUnit builds a new instance for
 * each test, so every test gets its own folder. The tests create, open and delete a geodatabase,
 * build tables and a feature dataset from XML schema files, and create, alter and delete domains.
 * Each result is read back through a table or domain definition, and the repeated or
 * missing-object cases tried here expect a FileGDBException.
 */
using System;
using System.IO;
using System.Linq;
using DordeZa.Data.FileGDBClient;
using Proxies;
using Xunit;

public class ManagementTests : IDisposable
{
    private readonly string m_data = TestData.Copy();

    public void Dispose()
    {
        Directory.Delete(m_data, true);
    }

    /// <summary>
    /// Reads a table's schema by opening a reader over it, then closes that reader before
    /// returning, so the caller gets only the DETable and has no open reader to close.
    /// </summary>
    private DETable Definition(FileGDBConnection connection, string table)
    {
        FileGDBDataReader reader = (FileGDBDataReader)new FileGDBCommand("Select * from " + table, connection).ExecuteReader();
        DETable definition = reader.TableDefinition;
        reader.Close();
        return definition;
    }

    [Fact]
    public void GeodatabaseIsCreatedOpenedAndDeleted()
    {
        string path = Path.Combine(m_data, "New.gdb");
        // CreateGeodatabase hands back a connection that is already open, so it is closed before
        // the same path is opened again by connection string.
        FileGDBConnection created = FileGDBConnection.CreateGeodatabase(path);
        Assert.Equal(System.Data.ConnectionState.Open, created.State);
        created.Close();
        FileGDBConnection opened = new FileGDBConnection("Database=" + path);
        opened.Open();
        opened.Close();
        FileGDBConnection.DeleteGeodatabase(path);
        // After deletion, reopening the connection that just worked fails with the same code
        // ProviderTests gets for a path that never existed, and a second delete also throws.
        Assert.Equal(-2147024893, Assert.Throws<FileGDBException>(() => opened.Open()).ErrorCode);
        Assert.Throws<FileGDBException>(() => FileGDBConnection.DeleteGeodatabase(path));
    }

    [Fact]
    public void StreetsFromItsXmlHasItsFieldsAndSpatialReference()
    {
        FileGDBConnection connection = FileGDBConnection.CreateGeodatabase(Path.Combine(m_data, "Streets.gdb"));
        // An empty parent path puts the table at the root, as the \Streets catalog path confirms;
        // field types and spatial reference come from the XML.
        connection.CreateTable(File.ReadAllText(Path.Combine(m_data, "TableSchema", "Streets.xml")), "");
        DEFeatureClass streets = Assert.IsType<DEFeatureClass>(Definition(connection, "Streets"));
        Assert.Equal(@"\Streets", streets.CatalogPath);
        Assert.Contains(streets.Fields.FieldArray, f => f.Name == "SpeedLimit" && f.Type == esriFieldType.esriFieldTypeInteger);
        Assert.Contains(streets.Fields.FieldArray, f => f.Name == "LaneCount");
        Assert.Equal(4326, streets.SpatialReference.WKID);
        // Creating the same table again throws rather than replacing it.
        Assert.Throws<FileGDBException>(() => connection.CreateTable(File.ReadAllText(Path.Combine(m_data, "TableSchema", "Streets.xml")), ""));
        connection.Close();
    }

    [Fact]
    public void TableGoesIntoTheTransitFeatureDataset()
    {
        FileGDBConnection connection = FileGDBConnection.CreateGeodatabase(Path.Combine(m_data, "Transit.gdb"));
        string busStops = File.ReadAllText(Path.Combine(m_data, "FeatureDatasets", "BusStopsTable.xml"));
        // The parent path names a feature dataset that does not exist yet, so this attempt throws;
        // the same XML succeeds once TransitFD.xml has created \Transit.
        Assert.Throws<FileGDBException>(() => connection.CreateTable(busStops, @"\Transit"));
        connection.CreateFeatureDataset(File.ReadAllText(Path.Combine(m_data, "FeatureDatasets", "TransitFD.xml")));
        connection.CreateTable(busStops, @"\Transit");
        Assert.IsType<DEFeatureDataset>(connection.GetDatasetDefinition("Transit", "Feature Dataset"));
        Assert.Equal(@"\Transit\BusStops", Definition(connection, "BusStops").CatalogPath);
        connection.Close();
    }

    [Fact]
    public void DomainsAreCreatedReadBackAlteredAndDeleted()
    {
        // domains.gdb already exists in the copied data, so it is opened rather than created.
        FileGDBConnection connection = new FileGDBConnection("database=" + Path.Combine(m_data, "domains.gdb"));
        connection.Open();
        CodedValueDomain coded = new CodedValueDomain
        {
            DomainName = "SpeedLimit",
            FieldType = esriFieldType.esriFieldTypeInteger,
            CodedValues = new[] { new CodedValue { Name = "Test2", Code = 1 } }
        };
        connection.CreateDomain(coded);
        CodedValue value = Assert.IsType<CodedValueDomain>(connection.GetDomainDefinition("SpeedLimit")).CodedValues.Single();
        Assert.Equal("Test2", value.Name);
        Assert.Equal(1, value.Code);
        coded.MergePolicy = esriMergePolicyType.esriMPTDefaultValue;
        // AlterDomain takes the whole domain object; only the merge policy differs here, and the
        // read-back checks that it was stored.
        connection.AlterDomain(coded);
        Assert.Equal(esriMergePolicyType.esriMPTDefaultValue, connection.GetDomainDefinition("SpeedLimit").MergePolicy);

        RangeDomain range = new RangeDomain { DomainName = "MedianType", FieldType = esriFieldType.esriFieldTypeInteger, MinValue = 1, MaxValue = 10 };
        connection.CreateDomain(range);
        Assert.Throws<FileGDBException>(() => connection.CreateDomain(range));
        range.MaxValue = 20;
        // Raising MaxValue from 10 to 20 keeps MinValue at 1.
        connection.AlterDomain(range);
        RangeDomain stored = Assert.IsType<RangeDomain>(connection.GetDomainDefinition("MedianType"));
        Assert.Equal(1, stored.MinValue);
        Assert.Equal(20, stored.MaxValue);

        connection.DeleteDomain("MedianType");
        // Once a domain is deleted, both reading it and deleting it again throw.
        Assert.Throws<FileGDBException>(() => connection.GetDomainDefinition("MedianType"));
        Assert.Throws<FileGDBException>(() => connection.DeleteDomain("MedianType"));
        connection.Close();
    }
}
