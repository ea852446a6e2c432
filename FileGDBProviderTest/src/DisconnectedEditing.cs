/*
 * Exercises offline editing on the cities table of Editing.gdb. One adapter fills a GeoDataSet,
 * which is written to an XML file and read back into a second dataset. A feature added to the
 * original travels to the copy as a DiffGram and is written back through the adapter. A filtered
 * fill then edits the matching features, and a spatial fill deletes every feature it returns. The
 * one select command is shared throughout, so each change to its text or parameters alters what
 * the next Fill reads.
 */
namespace FileGDBProviderTest
{
  using System;
  using System.IO;
  using System.Xml;
  using System.Xml.Serialization;

  using Proxies;

  using DordeZa.Data;
  using DordeZa.Data.FileGDBClient;
  using DordeZa.Data.GeoDataClient;
  using DordeZa.Data.GeoDataTypes;


  class DisconnectedEditing
  {
    public static bool TestDisconnectedEditing()
    {
      string conString = @"database=C:\FileGDBProvider\data\Editing.gdb";

      FileGDBConnection fileGDBConnection = new FileGDBConnection(conString);
      fileGDBConnection.Open();
      FileGDBCommand selectCommand = new FileGDBCommand("Select * from cities", fileGDBConnection);
      FileGDBDataAdapter fileGDBDataAdapter = new FileGDBDataAdapter(selectCommand);
      GeoDataSet geoDataSet = new GeoDataSet("TEST");
      fileGDBDataAdapter.Fill(geoDataSet);
      IXmlSerializable serializableDataSet = geoDataSet as IXmlSerializable;
      FileStream fileStream = new FileStream(@"C:\FileGDBProvider\points.xml", FileMode.Create);
      XmlWriter xmlWriter = XmlWriter.Create(fileStream);
      serializableDataSet.WriteXml(xmlWriter);
      // XmlWriter buffers its output, so it is flushed before the underlying stream is closed;
      // closing only the stream could leave the XML incomplete.
      xmlWriter.Flush();
      fileStream.Close();

      XmlTextReader xmlReader = new XmlTextReader(@"C:\FileGDBProvider\points.xml");
      GeoDataSet newGeoDataSet = new GeoDataSet("TESTCopy");
      // Reading into a fresh dataset gives the copy the original's schema, which the DiffGram read
      // further down needs in order to match rows.
      newGeoDataSet.ReadXml(xmlReader);
      xmlReader.Close();

      GeoDataFeatureClass geoDataFeatureClass = newGeoDataSet.FeatureClasses[0];
      GeoDataFeature geoDataFeature = geoDataFeatureClass.Features[0];
      IGeometry geometry = geoDataFeature.Shape;

      Console.WriteLine(geoDataFeatureClass.TableName);

      GeoDataFeatureClass geoDataFeatureClass1 = geoDataSet.FeatureClasses[0];
      GeoDataFeature geoDataFeature1 = geoDataFeatureClass1.NewFeature();
      geoDataFeature1["AREANAME"] = new GeoDataString("Cabazonkh");
      geoDataFeature1["CLASS"] = new GeoDataString("town");
      geoDataFeature1["POP2000"] = 2939;
      Point point1 = new Point();
      point1.X = -116.78443;
      point1.Y = 33.919902;
      geoDataFeature1["Shape"] = point1;
      geoDataFeatureClass1.Features.Add(geoDataFeature1);
      // FileMode.OpenOrCreate does not truncate, so an older, longer file would leave stale bytes
      // after the new XML; deleting it first avoids that.
      if (File.Exists(@"C:\FileGDBProvider\pointsDiffGram.xml"))
        File.Delete(@"C:\FileGDBProvider\pointsDiffGram.xml");
      fileStream = new FileStream(@"C:\FileGDBProvider\pointsDiffGram.xml", FileMode.OpenOrCreate);
      xmlWriter = XmlWriter.Create(fileStream);
      // DiffGram mode writes row states as well as values, so the feature added above is recorded
      // as an inserted row.
      geoDataSet.WriteXml(fileStream, System.Data.XmlWriteMode.DiffGram);
      fileStream.Close();
      xmlReader = new XmlTextReader(@"C:\FileGDBProvider\pointsDiffGram.xml");
      // Applying the DiffGram merges that inserted feature into the copy, so the copy's first
      // feature class holds a pending insert for Update.
      newGeoDataSet.ReadXml(xmlReader, System.Data.XmlReadMode.DiffGram);
      xmlReader.Close();
      GeoDataFeatureClass geoDataFeatureClass2 = newGeoDataSet.FeatureClasses[0];
      // In the ADO.NET pattern, building a command builder over the adapter supplies the insert,
      // update and delete commands that Update uses; the variable itself is not read again.
      FileGDBCommandBuilder commandBuilder = new FileGDBCommandBuilder(fileGDBDataAdapter);
      fileGDBDataAdapter.Update(geoDataFeatureClass2);
      SpatialReference SR = geoDataFeatureClass1.SpatialRef;
      double gridSize = geoDataFeatureClass1.GridSize;
      // The new class reuses the spatial reference and grid size of the filled class, so the
      // refetched shapes share its coordinate settings.
      GeoDataFeatureClass geoDataFeatureClass3 = new GeoDataFeatureClass("Cities", SR, gridSize);
      // The adapter holds this same command object, so changing its text changes what the next
      // Fill selects.
      selectCommand.CommandText = "Select * from Cities where AREANAME='Cabazonkh'";
      fileGDBDataAdapter.Fill(geoDataFeatureClass3);
      foreach (GeoDataFeature newFeature in geoDataFeatureClass3.Features)
      {
        newFeature["CLASS"] = new GeoDataString("city");
      }
      fileGDBDataAdapter.Update(geoDataFeatureClass3);
      // Clearing and then accepting changes leaves the class empty with no pending edits. The next
      // Fill then holds only the spatial query's rows, and the last Update sends only their
      // deletions.
      geoDataFeatureClass3.Features.Clear();
      geoDataFeatureClass3.AcceptChanges();

      double X = -117.4; double Y = 33.65;
      double X1 = -116.8; double Y1 = 33.86;

      // The arguments evaluate to -117.4, 33.86, 0.6 and 0.21: X and Y1 first, then the spans X1 -
      // X and Y1 - Y.
      Envelope envelope = new Envelope(X, Y1, X1 - X, Y1 - Y);
      GeoDataSpatialParameter geoDataSpatialParameter = new GeoDataSpatialParameter();
      geoDataSpatialParameter.SourceColumn = "Shape";
      geoDataSpatialParameter.SpatialRelType = SpatialRelType.SpatialRelContains;
      geoDataSpatialParameter.GeoDataType = GeoDataType.Geometry;
      geoDataSpatialParameter.Value = envelope;

      selectCommand.CommandText = "Select * from Cities";
      // The parameter stays on the shared command, so the next Fill is filtered by the envelope as
      // well as by the text.
      selectCommand.Parameters.Add(geoDataSpatialParameter);

      fileGDBDataAdapter.Fill(geoDataFeatureClass3);

      foreach (GeoDataFeature newFeature in geoDataFeatureClass3.Features)
      {
        // Delete marks each feature as removed; the removals reach the geodatabase only when
        // Update runs.
        newFeature.Delete();
      }
      fileGDBDataAdapter.Update(geoDataFeatureClass3);
      fileGDBConnection.Close();
      return true;
    }

  }
}
