/*
 * Runs a SQL select against ExecuteSQL.gdb and walks every returned value, guided by the reader's
 * schema table. Each schema row gives a column name and its .NET type. The column's ordinal is
 * looked up by name, and the value is fetched with the matching typed getter. Geometry columns are
 * read through GetValue and cast to their concrete shape class. The reader is closed before the
 * connection.
 */
namespace FileGDBProviderTest
{
  using System;

  using DordeZa.Data;
  using DordeZa.Data.FileGDBClient;
  using DordeZa.Data.GeoDataTypes;


  class ExecuteSQL
  {
    public static bool TestSQL()
    {
      FileGDBConnection fileGDBConnection = new FileGDBConnection();
      fileGDBConnection.ConnectionString = @"database=C:\FileGDBProvider\data\ExecuteSQL.gdb";
      fileGDBConnection.Open();

      string query = "SELECT * FROM Cities WHERE TERM = 'City'";
      FileGDBCommand fileGDBCommand = new FileGDBCommand(query, fileGDBConnection);
      // ExecuteNonQuery runs the select once on its own; ExecuteReader below runs the command
      // again to get rows.
      int recordsAffected = fileGDBCommand.ExecuteNonQuery();
      FileGDBDataReader fileGDBDataReader = fileGDBCommand.ExecuteReader() as FileGDBDataReader;
      // The as cast yields null if the reader does not implement ITableInfo; the row count comes
      // from that interface.
      ITableInfo tableInfo = fileGDBDataReader as ITableInfo;
      long rowCount = tableInfo.RowCount;
      System.Data.DataTable schemaTable = fileGDBDataReader.GetSchemaTable();

      while (fileGDBDataReader.Read())
      {
        foreach (System.Data.DataRow schemaRow in schemaTable.Rows)
        {
          Type dataType = schemaRow["DataType"] as Type;
          String columnName = schemaRow["ColumnName"] as String;
          // In an ADO.NET schema table each row describes one result column; this lookup by name
          // is repeated for every record read.
          int fieldIndex = fileGDBDataReader.GetOrdinal(columnName);

          object value; // The actual object read from row.
          // Only Int16, Int32, GeoDataString, Guid and geometry types are read; a column of any
          // other type gets no value.
          if (dataType == typeof(System.Int16))
            value = fileGDBDataReader.GetInt16(fieldIndex);
          else if (dataType == typeof(System.Int32))
            value = fileGDBDataReader.GetInt32(fieldIndex);
          else if (dataType == typeof(GeoDataString))
            value = fileGDBDataReader.GetString(fieldIndex);
          else if (dataType == typeof(System.Guid))
            value = fileGDBDataReader.GetGuid(fieldIndex);

          else if (dataType.GetInterface("IGeometry") == typeof(IGeometry))
          {
            // A column counts as geometry when its type implements an interface named IGeometry
            // that is this same IGeometry type; GetInterface returns null otherwise, which never
            // equals it.
            IGeometry geom = fileGDBDataReader.GetValue(fieldIndex) as IGeometry;
            // Each case casts to the class for its GeometryType. Point uses a direct cast, which
            // throws on a mismatch, while the others use as, which yields null. Geometry types not
            // listed match no case.
            switch (geom.GeometryType)
            {
              case GeometryType.GeometryTypePoint:
                Point point = (Point)geom;
                break;

              case GeometryType.GeometryTypeMultiPoint:
                MultiPoint multiPoint = geom as MultiPoint;
                break;

              case GeometryType.GeometryTypePolyline:
                Polyline polyline = geom as Polyline;
                break;

              case GeometryType.GeometryTypePolygon:
                Polygon polygon = geom as Polygon;
                break;

              case GeometryType.GeometryTypeMultiPatch:
                MultiPatch multiPatch = geom as MultiPatch;
                break;
            }

          }
        }
      }
      fileGDBDataReader.Close();
      fileGDBConnection.Close();
      return true;
    }
  }
}
