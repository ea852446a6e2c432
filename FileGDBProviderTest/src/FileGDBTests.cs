/*
 * Runs each provider test once, in a fixed order, from Main and discards their bool results.
 */
namespace FileGDBProviderTest
{
  internal class FileGDBTests
  {

    static void Main(string[] args)
    {
      DisconnectedEditing.TestDisconnectedEditing();
      TableSchema.TestTableSchema();

      Querying.TestAttributeQuerying();
      Querying.TestSpatialQuerying();

      FeatureDatasets.TestFeatureDatasets();

      Editing.TestEditing();

      Domains.TestDomains();
      ExecuteSQL.TestSQL();
    }
  }
}
