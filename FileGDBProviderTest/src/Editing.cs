/*
 * Runs connected inserts, updates and deletes on the cities table of Editing.gdb through one data
 * adapter and its select command. A new Cabazon feature is added to a filled GeoDataSet, and
 * Update inserts it. A second feature class filled with the Apple Valley rows has CLASS set to
 * city and is updated. That class is then emptied, a spatial fill loads features related to an
 * envelope, and Update deletes them all. The adapter keeps the same command object, so each change
 * to its text or parameters decides what the following Fill returns.
 */
namespace FileGDBProviderTest
{
  using Proxies;

  using DordeZa.Data;
  using DordeZa.Data.FileGDBClient;
  using DordeZa.Data.GeoDataClient;
  using DordeZa.Data.GeoDataTypes;

  class Editing
  {
    public static bool TestEditing()
    {
      string conString = @"database=C:\FileGDBProvider\data\Editing.gdb";

      FileGDBConnection fileGDBConnection = new FileGDBConnection(conString);
      fileGDBConnection.Open();
      FileGDBCommand selectCommand = new FileGDBCommand("Select * from cities", fileGDBConnection);
      FileGDBDataAdapter fileGDBDataAdapter = new FileGDBDataAdapter(selectCommand);
      GeoDataSet geoDataSet = new GeoDataSet();
      fileGDBDataAdapter.Fill(geoDataSet);

      GeoDataFeatureClass geoDataFeatureClass1 = geoDataSet.FeatureClasses[0];
      GeoDataFeature geoDataFeature1 = geoDataFeatureClass1.NewFeature();
      geoDataFeature1["AREANAME"] = new GeoDataString("Cabazon");
      geoDataFeature1["CLASS"] = new GeoDataString("town");
      geoDataFeature1["POP2000"] = 2939;
      Point point1 = new Point();
      point1.X = -116.78443;
      point1.Y = 33.919902;
      geoDataFeature1["Shape"] = point1;
      // Adding the feature to the class only makes it a pending insert; nothing reaches the
      // geodatabase until Update.
      geoDataFeatureClass1.Features.Add(geoDataFeature1);

      //Test Insert
      FileGDBCommandBuilder commandBuilder = new FileGDBCommandBuilder(fileGDBDataAdapter);
      // Update relies on the commands from the builder created just above, which in the ADO.NET
      // pattern attaches itself to the adapter.
      fileGDBDataAdapter.Update(geoDataFeatureClass1);

      SpatialReference SR = geoDataFeatureClass1.SpatialRef;
      double gridSize = geoDataFeatureClass1.GridSize;
      // Creating Cities with the source class's spatial reference and grid size gives the filled
      // shapes the same coordinate settings.
      GeoDataFeatureClass geoDataFeatureClass = new GeoDataFeatureClass("Cities", SR, gridSize);
      selectCommand.CommandText = "Select * from cities where AREANAME='Apple Valley'";
      fileGDBDataAdapter.Fill(geoDataFeatureClass);

      //Test Update
      foreach (GeoDataFeature newFeature in geoDataFeatureClass.Features)
      {
        newFeature["CLASS"] = new GeoDataString("city");
      }
      fileGDBDataAdapter.Update(geoDataFeatureClass);
      // Clearing and accepting changes drops the updated rows without leaving pending edits, so
      // the final Update sends only deletions.
      geoDataFeatureClass.Features.Clear();
      geoDataFeatureClass.AcceptChanges();

      double X = -117.4; double Y = 33.65;
      double X1 = -116.8; double Y1 = 33.86;

      // With these values the arguments are -117.4, 33.86, 0.6 and 0.21, the last two being the
      // spans X1 - X and Y1 - Y.
      Envelope envelope = new Envelope(X, Y1, X1 - X, Y1 - Y);
      GeoDataSpatialParameter geoDataSpatialParameter = new GeoDataSpatialParameter();
      geoDataSpatialParameter.SourceColumn = "Shape";
      geoDataSpatialParameter.SpatialRelType = SpatialRelType.SpatialRelContains;
      geoDataSpatialParameter.GeoDataType = GeoDataType.Geometry;
      geoDataSpatialParameter.Value = envelope;

      selectCommand.CommandText = "Select * from Cities";
      selectCommand.Parameters.Add(geoDataSpatialParameter);

      // The spatial parameter added above filters this unconditioned select to the features
      // matching SpatialRelContains against the envelope.
      fileGDBDataAdapter.Fill(geoDataFeatureClass);

      //Test Delete
      foreach (GeoDataFeature newFeature in geoDataFeatureClass.Features)
      {
        newFeature.Delete();
      }
      fileGDBDataAdapter.Update(geoDataFeatureClass);
      fileGDBConnection.Close();
      return true;
    }
  }
}
