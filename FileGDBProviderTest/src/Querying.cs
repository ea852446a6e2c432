/*
 * Reads Cities in Querying.gdb through a FileGDBDataReader, once with an attribute WHERE clause
 * and once with a spatial filter passed as a command parameter. Both methods print any
 * FileGDBException errors and keep going. Each returns false only when no reader was obtained,
 * closing the connection first. On success the reader is drained row by row and closed before the
 * connection.
 */
namespace FileGDBProviderTest
{
  using System;

  using Proxies;

  using DordeZa.Data;
  using DordeZa.Data.FileGDBClient;
  using DordeZa.Data.GeoDataClient;
  using DordeZa.Data.GeoDataTypes;


  internal class Querying
  {
    public static bool TestAttributeQuerying()
    {
      string conString = @"database=C:\FileGDBProvider\data\Querying.gdb";
      FileGDBConnection fileGDBConnection = new FileGDBConnection(conString);
      try
      {
        // A failed Open is only reported; the method still goes on to build and run the command.
        fileGDBConnection.Open();
      }
      catch (FileGDBException fileGDBException)
      {
        foreach (FileGDBError error in fileGDBException.Errors)
        {
          Console.WriteLine(error.Message + error.ErrorCode);
        }
      }
      string selectCmd = "Select Shape, NAME, Pop1996 from Cities WHERE TERM = 'City';";
      FileGDBCommand fileGDBCommand = new FileGDBCommand(selectCmd, fileGDBConnection);
      FileGDBDataReader fileGDBReader = null;
      try
      {
        // The as cast yields null when the result is not a FileGDBDataReader. A thrown
        // FileGDBException also leaves the variable null, so the check below covers both cases.
        fileGDBReader = fileGDBCommand.ExecuteReader() as FileGDBDataReader;
      }
      catch (FileGDBException fileGDBException)
      {
        foreach (FileGDBError error in fileGDBException.Errors)
        {
          Console.WriteLine(error.Message + error.ErrorCode);
        }
      }
      if (fileGDBReader == null)
      {
        fileGDBConnection.Close();
        return false;
      }
      while (fileGDBReader.Read())
      {
        string CityName = fileGDBReader["Name"].ToString();
        // The unboxing cast needs the stored value to be exactly a boxed int; any other numeric
        // type throws InvalidCastException.
        int Population = (int)fileGDBReader["Pop1996"];
        // The direct cast to Point throws if the row's shape is of any other geometry class.
        Point location = (Point)fileGDBReader.GetShape();
        Console.WriteLine("City name is {0} population is {1} and Location is {2}", CityName, Population, location);
      }
      fileGDBReader.Close();
      fileGDBConnection.Close();
      return true;
    }

    static public bool TestSpatialQuerying()
    {
      string conString = @"database=C:\FileGDBProvider\data\Querying.gdb";
      FileGDBConnection fileGDBConnection = new FileGDBConnection(conString);
      try
      {
        fileGDBConnection.Open();
      }
      catch (FileGDBException fileGDBException)
      {
        foreach (FileGDBError error in fileGDBException.Errors)
        {
          Console.WriteLine(error.Message + error.ErrorCode);
        }
      }

      // The box spans X from -66 to -64 and Y from 46 to 48, a 2 by 2 square in the table's
      // coordinates.
      Envelope envelope = new Envelope();
      envelope.XMin = -66;
      envelope.YMin = 46;
      envelope.XMax = -64;
      envelope.YMax = 48;
      GeoDataSpatialParameter spatialParam = new GeoDataSpatialParameter();
      spatialParam.GeoDataType = GeoDataType.Geometry;
      spatialParam.SourceColumn = "Shape";
      // Intersects matches each feature whose shape shares any point with the box, whether
      // touching, crossing or lying inside it.
      spatialParam.SpatialRelType = SpatialRelType.SpatialRelIntersects;
      spatialParam.Value = envelope;

      string selectCmd = "Select Name from Cities;";
      FileGDBCommand fileGDBCommand = new FileGDBCommand(selectCmd, fileGDBConnection);
      // The select text carries no WHERE clause, so this spatial parameter is the only filter.
      fileGDBCommand.Parameters.Add(spatialParam);
      FileGDBDataReader fileGDBReader = null;
      try
      {
        fileGDBReader = fileGDBCommand.ExecuteReader() as FileGDBDataReader;
      }
      catch (FileGDBException fileGDBException)
      {
        foreach (FileGDBError error in fileGDBException.Errors)
        {
          Console.WriteLine(error.Message + error.ErrorCode);
        }
      }
      if (fileGDBReader == null)
      {
        fileGDBConnection.Close();
        return false;
      }
      while (fileGDBReader.Read())
      {
        string CityName = fileGDBReader["Name"].ToString();
      }
      fileGDBReader.Close();
      fileGDBConnection.Close();
      return true;
    }


  }

}
