/*
 * Builds a fresh FeatureDatasets.gdb, creates a feature dataset from TransitFD.xml, then creates a
 * table from BusStopsTable.xml. The table step passes \Transit as its location, so it comes after
 * the dataset step. Every FileGDBException is printed and the method continues, returning true
 * whatever happened. The one connection, opened in the first block, is closed in the second
 * block's finally.
 */
namespace FileGDBProviderTest
{
  using System;
  using System.IO;

  using Proxies;

  using DordeZa.Data;
  using DordeZa.Data.FileGDBClient;
  using DordeZa.Data.GeoDataClient;
  using DordeZa.Data.GeoDataTypes;


  class FeatureDatasets
  {
    public static bool TestFeatureDatasets()
    {
      string gdbPath = @"C:\FileGDBProvider\data\FeatureDatasets\FeatureDatasets.gdb";
      try
      {
        try
        {
          // Deleting first clears a database left by an earlier run. The empty catch discards a
          // failed delete, so CreateGeodatabase still runs.
          FileGDBConnection.DeleteGeodatabase(gdbPath);
        }
        catch
        { }
        // The connection CreateGeodatabase returns is not kept; a new one is built from a
        // connection string below.
        FileGDBConnection.CreateGeodatabase(gdbPath);
      }
      catch (FileGDBException fileGDBException)
      {
        foreach (FileGDBError error in fileGDBException.Errors)
        {
          Console.WriteLine(error.Message + error.ErrorCode);
        }
      }

      FileGDBConnection fileGDBConnection;

      //Create Feature Dataset
      {
        FileStream streamRead = new FileStream(@"C:\FileGDBProvider\data\FeatureDatasets\TransitFD.xml", FileMode.Open);
        StreamReader reader = new StreamReader(streamRead);
        string schemaXML = reader.ReadToEnd();
        reader.Close();
        streamRead.Close();

        // The connection string is the same path prefixed with database= and ending in a
        // semicolon.
        string connStr = "database=" + gdbPath + ";";
        fileGDBConnection = new FileGDBConnection(connStr);
        try
        {
          fileGDBConnection.Open();
          fileGDBConnection.CreateFeatureDataset(schemaXML);
        }
        catch (FileGDBException fileGDBException)
        {
          foreach (FileGDBError error in fileGDBException.Errors)
          {
            Console.WriteLine(error.Message + error.ErrorCode);
          }
        }
      }

      //Create Feature Class and Table in feature dataset
      {
        FileStream streamRead = new FileStream(@"C:\FileGDBProvider\data\FeatureDatasets\BusStopsTable.xml", FileMode.Open);
        StreamReader reader = new StreamReader(streamRead);
        string schemaXML = reader.ReadToEnd();
        reader.Close();
        streamRead.Close();
        try
        {
          // The second argument names \Transit as the parent location for the new table; the
          // connection opened in the block above is still used here.
          fileGDBConnection.CreateTable(schemaXML, @"\Transit");
        }
        catch (FileGDBException fileGDBException)
        {
          foreach (FileGDBError error in fileGDBException.Errors)
          {
            Console.WriteLine(error.Message + error.ErrorCode);
          }
        }
        finally
        {
          fileGDBConnection.Close();
        }
      }


      return true;
    }
  }
}
