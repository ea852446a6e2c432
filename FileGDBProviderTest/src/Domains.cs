/*
 * Recreates two attribute domains in domains.gdb. Any existing SpeedLimit and MedianType domains
 * are removed; then a coded value domain and a range domain are each created, read back and
 * altered. Each domain object is changed in place and passed to AlterDomain, so the name it
 * carries selects the stored domain. A FileGDBException prints each error's message and code and
 * makes the method return false. The finally block closes the connection on every way out of the
 * try.
 */
namespace FileGDBProviderTest
{
  using System;
  using System.Collections.Generic;

  using Proxies;

  using DordeZa.Data;
  using DordeZa.Data.FileGDBClient;
  using DordeZa.Data.GeoDataClient;
  using DordeZa.Data.GeoDataTypes;


  class Domains
  {
    public static bool TestDomains()
    {
      string conString = @"database=C:\FileGDBProvider\data\domains.gdb";

      FileGDBConnection fileGDBConnection = new FileGDBConnection(conString);
      try
      {
        fileGDBConnection.Open();

        Domain domain = null;
        //Delete existing domains
        try
        {
          // Each lookup and delete sits in its own try with an empty catch. A failure for one
          // domain therefore neither stops the other nor ends the test.
          fileGDBConnection.GetDomainDefinition("MedianType");
          fileGDBConnection.DeleteDomain("MedianType");
        }
        catch { }
        try
        {
          domain = fileGDBConnection.GetDomainDefinition("SpeedLimit");
          fileGDBConnection.DeleteDomain("SpeedLimit");
        }
        catch { }
        //CodedValueDomain
        CodedValueDomain codedDomain = new CodedValueDomain();
        codedDomain.FieldType = esriFieldType.esriFieldTypeInteger;
        codedDomain.DomainName = "SpeedLimit";
        codedDomain.Description = "SpeedLimit decription domain";
        CodedValue codedValue = new CodedValue();
        codedValue.Name = "Test2"; codedValue.Code = 1;
        List<CodedValue> codedValues = new List<CodedValue>();
        codedValues.Add(codedValue);
        // The domain holds a single coded value, code 1 named Test2; CodedValues takes an array,
        // hence the list conversion.
        codedDomain.CodedValues = codedValues.ToArray();
        fileGDBConnection.CreateDomain(codedDomain);
        Domain gotDomain = fileGDBConnection.GetDomainDefinition("SpeedLimit");
        codedDomain.MergePolicy = esriMergePolicyType.esriMPTSumValues;
        // Only MergePolicy differs from what was just created, so this call changes the merge
        // policy of the stored SpeedLimit domain.
        fileGDBConnection.AlterDomain(codedDomain);
        //RangeDomain
        RangeDomain rangeDomain = new RangeDomain();
        rangeDomain.DomainName = "MedianType";
        rangeDomain.FieldType = esriFieldType.esriFieldTypeInteger;
        rangeDomain.MinValue = 1; rangeDomain.MaxValue = 10;
        fileGDBConnection.CreateDomain(rangeDomain);
        gotDomain = fileGDBConnection.GetDomainDefinition("MedianType");
        // Raising MaxValue from 10 to 20 widens the stored range to 1 through 20 once AlterDomain
        // applies it.
        rangeDomain.MaxValue = 20;
        fileGDBConnection.AlterDomain(rangeDomain);
      }
      catch (FileGDBException fileGDBException)
      {
        foreach (FileGDBError error in fileGDBException.Errors)
        {
          Console.WriteLine(error.Message + error.ErrorCode);
        }
        return false;
      }
      finally
      {
        fileGDBConnection.Close();
      }
      return true;
    }
  }
}
