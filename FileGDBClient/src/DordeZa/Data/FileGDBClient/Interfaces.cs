using Proxies;

namespace DordeZa.Data.FileGDBClient
{
    /// <summary>
    /// What a reader tells about the table behind its current result.
    /// </summary>
    public interface ITableInfo
    {
        string TableName { get; }
        long RowCount { get; }
    }

    /// <summary>
    /// Schema changes to the table behind a reader.
    /// </summary>
    public interface ITableSchemaEdit
    {
        void AddField(Field field);
        void AlterField(Field field);
        void DeleteField(string fieldName);
        void AddIndex(Index index);
        void EnableSubtypes(string subtypeFieldName, Subtype subtype);
        void DisableSubtypes();
        int DefaultSubtypeCode { set; }
    }

    /// <summary>
    /// The datasets and domains of the geodatabase a connection has open.
    /// </summary>
    public interface IGeodatabase
    {
        DEDataset GetDatasetDefinition(string path, string datasetType);
        void CreateTable(string tableDefinition, string parentPath);
        void CreateFeatureDataset(string featureDatasetDefinition);
        void CreateDomain(Domain domain);
        void AlterDomain(Domain domain);
        void DeleteDomain(string domainName);
        Domain GetDomainDefinition(string domainName);
    }
}
