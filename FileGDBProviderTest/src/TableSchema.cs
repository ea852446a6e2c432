/*
 * Recreates TableSchemaDemo.gdb, creates a Streets table from an XML schema, then changes that
 * table's schema through a data reader opened on it. The reader adds a StreetType field, changes
 * its alias, drops SpeedLimit, indexes StreetType and enables subtypes keyed on it. The field is
 * therefore added before the later steps that name it. Three helpers build the field, index and
 * subtype definitions for those calls. A FileGDBException during the schema work prints every
 * error and returns false, and the finally block closes whichever connection the variable holds
 * last.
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


  class TableSchema
  {
    public static bool TestTableSchema()
    {
      string gdbPath = @"C:\FileGDBProvider\data\TableSchema\TableSchemaDemo.gdb";

      FileGDBConnection fileGDBConnection = new FileGDBConnection("Database=" + gdbPath);
      try
      {
        // The existing database is opened before DeleteGeodatabase; the connection returned by
        // CreateGeodatabase then replaces the one opened here.
        fileGDBConnection.Open();
        FileGDBConnection.DeleteGeodatabase(gdbPath);
        fileGDBConnection = FileGDBConnection.CreateGeodatabase(gdbPath);
      }
      catch (FileGDBException fileGDBException)
      {
        // Only this error code leads to creating the database here, after printing that it does
        // not exist. Any other error prints its message and leaves the variable holding the first
        // connection.
        if (fileGDBException.ErrorCode == -2147024893)
        {
          Console.WriteLine("FileGDB does not exist");
          fileGDBConnection = FileGDBConnection.CreateGeodatabase(gdbPath);
        }
        else
          Console.WriteLine(fileGDBException.Message);
      }
      FileStream streamRead = new FileStream(@"C:\FileGDBProvider\data\TableSchema\Streets.xml", FileMode.Open);
      StreamReader reader = new StreamReader(streamRead);
      string schemaXML = reader.ReadToEnd();
      reader.Close();
      streamRead.Close();
      //Test CreateTable
      try
      {
        // The location argument is empty here, whereas the feature dataset test passes \Transit to
        // place its table in that dataset.
        fileGDBConnection.CreateTable(schemaXML, "");
        Console.WriteLine("The streets table has been created.");

        // Add a new field 'StreetType' to the Streets table.
        Field streetTypeField = CreateStreetsTableTypeField();
        FileGDBCommand selectCmd = new FileGDBCommand("Select * from Streets", fileGDBConnection);
        // All schema changes go through this reader rather than the connection, so it stays open
        // until the last of them and is closed at the end.
        FileGDBDataReader fileGDBReader = selectCmd.ExecuteReader() as FileGDBDataReader;
        fileGDBReader.AddField(streetTypeField);

        //Test AlterFields
        streetTypeField.AliasName = "StreetType";
        // The same Field object is reused with only AliasName changed from Day to StreetType; its
        // unchanged Name identifies the field to alter.
        fileGDBReader.AlterField(streetTypeField);

        //Test DeleteFields
        fileGDBReader.DeleteField("SpeedLimit");

        //Test AddIndex
        Index streetTypeIndex = CreateStreetsTableTypeIndex();
        fileGDBReader.AddIndex(streetTypeIndex);

        //Test EnableSubType
        Subtype trunkHighwaySubtype = CreateSubtypeDefinition();
        // Subtypes are keyed on the StreetType field added above, using the definition with code
        // 99.
        fileGDBReader.EnableSubtypes("StreetType", trunkHighwaySubtype);
        fileGDBReader.Close();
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

    /// <summary>
    /// Describes a nullable integer StreetType field with length 2, default value 1 and alias Day,
    /// which the caller later changes.
    /// </summary>
    public static Field CreateStreetsTableTypeField()
    {
      Field field = new Field
      {
        Name = "StreetType",
        Type = esriFieldType.esriFieldTypeInteger,
        IsNullable = true,
        Length = 2,
        Precision = 0,
        Scale = 0,
        AliasName = "Day",
        ModelName = "night",
        DefaultValue = 1
      };
      return field;
    }

    /// <summary>
    /// Describes a non-unique ascending index named StreetTypeIdx over one field. The nested Field
    /// repeats StreetType's name and integer type, so the index covers the field added earlier.
    /// </summary>
    public static Index CreateStreetsTableTypeIndex()
    {
      return new Index
      {
        Name = "StreetTypeIdx",
        IsUnique = false,
        IsAscending = true,
        Fields = new Fields()
        {
          FieldArray = new Field[1] {
                new Field
                {
                    Name = "StreetType",
                    Type = esriFieldType.esriFieldTypeInteger,
                    IsNullable = false,
                    Length = 2,
                    Precision = 0,
                    Scale = 0,
                    Required = true,
                    Editable = false,
                    DomainFixed = true,
                    AliasName = "StreetType",
                    ModelName = "StreetType"
                }
          }
        }
      };
    }

    /// <summary>
    /// Describes subtype code 99, Trunk Highway. Its single field entry gives LaneCount a default
    /// of 10 and an empty domain name.
    /// </summary>
    private static Subtype CreateSubtypeDefinition()
    {
      Subtype trunkHighwaySubtype = new Subtype()
      {
        SubtypeName = "Trunk Highway",
        SubtypeCode = 99
      };
      trunkHighwaySubtype.FieldInfos = new SubtypeFieldInfo[1]
      {
            new SubtypeFieldInfo()
            {
                FieldName="LaneCount",
                DomainName="",
                DefaultValue=10
            }
      };
      return trunkHighwaySubtype;
    }
  }
}
