/*
 * Tests the geometry types and the GeoData in-memory classes without a database. Small helpers
 * build points, square rings, polygons, polylines and multipoints, and CitiesDataSet builds a
 * three-point feature class. The tests cover spatial relations, spatial and attribute selection,
 * XML and text round trips, conversion to SQL Server spatial types, equality, hashing, cloning, M
 * and Z extents, and formatting under another culture.
 */
using System.Linq;
using System.Text;
using System.Xml;
using DordeZa.Data;
using DordeZa.Data.GeoDataClient;
using DordeZa.Data.GeoDataTypes;
using Proxies;
using Xunit;

public class GeoDataTests
{
    static Point P(double x, double y) => new Point(x, y);

    static Ring R(double x0, double y0, double s)
    {
        var r = new Ring();
        // Writes five points so the ring closes on its start: R(0, 0, 10) gives (0,0), (0,10),
        // (10,10), (10,0), (0,0), running clockwise with y pointing up.
        foreach (var p in new[] { P(x0, y0), P(x0, y0 + s), P(x0 + s, y0 + s), P(x0 + s, y0), P(x0, y0) }) r.Add(p);
        return r;
    }

    static Polygon Square(double x0, double y0, double s) => new Polygon(new[] { R(x0, y0, s) });

    static Polyline Line(params Point[] pts)
    {
        var path = new Path();
        foreach (var p in pts) path.Add(p);
        return new Polyline(new[] { path });
    }

    static MultiPoint Multi(params Point[] pts)
    {
        var m = new MultiPoint();
        foreach (var p in pts) m.AddPoint(p);
        return m;
    }

    [Fact]
    public void RelationsAcrossGeometryTypes()
    {
        var env = new Envelope(0, 10, 10, 10); // x 0..10, y 0..10
        var square = Square(0, 0, 10);
        var line = Line(P(-5, 5), P(15, 5));

        Assert.True(env.Contains((IGeometry)P(5, 5)));
        Assert.False(env.Contains((IGeometry)P(20, 5)));
        Assert.True(env.Disjoint(P(20, 5)));
        Assert.True(P(5, 5).Within(env));
        // (0, 5) lies on the envelope's left edge, so it touches the envelope without being inside
        // it.
        Assert.True(P(0, 5).Touches(env));
        // The line runs from x = -5 to x = 15 at y = 5, passing through the square and out both
        // sides; the relation is checked from both sides.
        Assert.True(line.Crosses(square));
        Assert.True(square.Crosses(line));
        Assert.False(line.Within(square));
        Assert.True(Line(P(1, 1), P(2, 2)).Within(env));
        Assert.True(square.Overlaps(Square(5, 5, 10)));
        // Square(10, 0, 5) spans x 10..15 and shares only the edge x = 10 with the envelope.
        Assert.True(env.Touches(Square(10, 0, 5)));
        Assert.True(Multi(P(1, 1), P(2, 2)).Within(square));
        Assert.True(Multi(P(1, 1), P(20, 20)).Intersects(env));
        Assert.False(Multi(P(1, 1), P(20, 20)).Within(env));
        Assert.True(new MultiPatch(new[] { R(0, 0, 10) }).Contains(P(5, 5)));

        // The second ring spans 4..6 and acts as a hole: (2, 2) lies in the shell and is
        // contained, while (5, 5) lies in the hole and is not.
        var holed = new Polygon(new[] { R(0, 0, 10), R(4, 4, 2) });
        Assert.True(holed.Contains(P(2, 2)));
        Assert.False(holed.Contains(P(5, 5)));
    }

    static GeoDataSet CitiesDataSet()
    {
        var sr = new GeographicCoordinateSystem { WKID = 4326, WKT = "GEOGCS[\"GCS_WGS_1984\"]" };
        var fc = new GeoDataFeatureClass("Cities", sr, 0.5);
        // AutoIncrement fills OBJECTID for rows added with null in that position.
        fc.Columns.Add("OBJECTID", typeof(int)).AutoIncrement = true;
        fc.Columns.Add("NAME", typeof(string));
        fc.Columns.Add("Shape", typeof(Point));
        fc.Rows.Add(null, "A", P(1, 1));
        fc.Rows.Add(null, "B", P(5, 5));
        var ds = new GeoDataSet("Test");
        ds.FeatureClasses.Add(fc);
        // Row C is added after the feature class has joined the set, and its point (20, 20) lies
        // outside the test box. No AcceptChanges is called, so all three rows stay Added.
        fc.Rows.Add(null, "C", P(20, 20));
        return ds;
    }

    static GeoDataSpatialParameter InBox(SpatialRelType rel = SpatialRelType.SpatialRelContains) =>
        new GeoDataSpatialParameter(rel, null, null) { Value = new Envelope(0, 10, 10, 10) };

    /// <summary>
    /// Casts NAME straight to string, which fits the string column built by CitiesDataSet.
    /// </summary>
    static string[] Names(GeoDataFeature[] fs) => fs.Select(f => (string)f["NAME"]).ToArray();

    [Fact]
    public void SelectFeaturesFiltersBySpaceAndExpression()
    {
        var fc = CitiesDataSet().FeatureClasses[0];

        // C at (20, 20) lies outside the 0..10 box, so only A and B are returned.
        Assert.Equal(new[] { "A", "B" }, Names(fc.SelectFeatures(null, InBox())));
        Assert.Equal(new[] { "B" }, Names(fc.SelectFeatures("NAME = 'B'", InBox(SpatialRelType.SpatialRelIntersects))));
        // The third argument sorts the result, here by NAME in descending order.
        Assert.Equal(new[] { "B", "A" }, Names(fc.SelectFeatures("", InBox(), "NAME DESC")));
        // The extent spans all three points, from A at (1, 1) to C at (20, 20).
        AssertSameBox(fc.Extent, 1, 1, 20, 20);

        // The spatial index and the extent follow changed and deleted rows.
        fc.Rows[2]["Shape"] = P(3, 3);
        fc.Rows[0].Delete();
        Assert.Equal(new[] { "B", "C" }, Names(fc.SelectFeatures(null, InBox())));
        // With A deleted and C moved to (3, 3), the extent shrinks to the remaining points, from
        // (3, 3) to B at (5, 5).
        AssertSameBox(fc.Extent, 3, 3, 5, 5);
    }

    [Fact]
    public void WriteXmlReadXmlKeepsFeatureClass()
    {
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(sb)) CitiesDataSet().WriteXml(w);

        var copy = new GeoDataSet("Copy");
        copy.ReadXml(XmlReader.Create(new System.IO.StringReader(sb.ToString())));

        Assert.Equal(1, copy.FeatureClasses.Count);
        var fc = copy.FeatureClasses[0];
        Assert.Equal("Cities", fc.TableName);
        Assert.Equal(4326, fc.SpatialRef.WKID);
        Assert.Equal("GEOGCS[\"GCS_WGS_1984\"]", fc.SpatialRef.WKT);
        Assert.Equal(0.5, fc.GridSize);
        // Features[1] is row B, whose point is (5, 5).
        var shape = (Point)fc.Features[1].Shape;
        Assert.Equal(5, shape.X);
        Assert.Equal(5, shape.Y);
        // A spatial query on the copy returns the same rows, so the read copy can be searched
        // spatially.
        Assert.Equal(new[] { "A", "B" }, Names(fc.SelectFeatures(null, InBox())));
    }

    [Fact]
    public void PointConvertsToSqlTypes()
    {
        var p = new Point(-116.5, 33.9) { SpatialRef = new GeographicCoordinateSystem { WKID = 4326 } };
        var geometry = p.ToSqlGeometry();
        Assert.Equal(-116.5, geometry.STX.Value);
        Assert.Equal(33.9, geometry.STY.Value);
        var geography = p.ToSqlGeography();
        Assert.Equal(-116.5, geography.Long.Value);
        Assert.Equal(33.9, geography.Lat.Value);
        // The geography takes its SRID from the point's WKID.
        Assert.Equal(4326, geography.STSrid.Value);
    }

    static void AssertSameBox(Envelope e, double xMin, double yMin, double xMax, double yMax)
    {
        // Comparing all four edges as one array shows every edge in a failure message.
        Assert.Equal(new[] { xMin, yMin, xMax, yMax }, new[] { e.XMin, e.YMin, e.XMax, e.YMax });
    }

    [Fact]
    public void EnvelopeSettersMoveOnlyTheirEdge()
    {
        AssertSameBox(new Envelope { XMin = -5, YMin = -5, XMax = 5, YMax = 5 }, -5, -5, 5, 5);
        // Setting the edges in a different order must give the same box, so no setter may move
        // another edge.
        AssertSameBox(new Envelope { YMax = 9, XMax = 5, YMin = -2, XMin = -1 }, -1, -2, 5, 9);
    }

    static double[][] Coordinates(PointCollection points) =>
        Enumerable.Range(0, points.Count).Select(i => new[] { points[i].X, points[i].Y, points[i].M, points[i].Z }).ToArray();

    [Fact]
    public void LinesAndPolygonsReadBackTheirOwnText()
    {
        var sr = new GeographicCoordinateSystem { WKID = 4326 };
        Path first = new Path(), second = new Path();
        first.Add(new Point(0, 1, 2, 3));
        first.Add(new Point(4, 5, 6, 7));
        second.Add(new Point(8, 9, 10, 11));
        second.Add(new Point(12, 13, 14, 15));
        var line = new Polyline(new[] { first, second }) { SpatialRef = sr };
        // The string constructor parses the text produced by ToString, which must keep both paths
        // and all four coordinates of each point.
        var lineCopy = new Polyline(line.ToString());
        Assert.Equal(2, lineCopy.Paths.Length);
        for (int i = 0; i < 2; i++)
            Assert.Equal(Coordinates(line.Paths[i].Points), Coordinates(lineCopy.Paths[i].Points));

        var polygon = new Polygon(new[] { R(0, 0, 10), R(4, 4, 2) }) { SpatialRef = sr };
        var polygonCopy = new Polygon(polygon.ToString());
        Assert.Equal(2, polygonCopy.Rings.Length);
        for (int i = 0; i < 2; i++)
            Assert.Equal(Coordinates(polygon.Rings[i].Points), Coordinates(polygonCopy.Rings[i].Points));

        var patch = new MultiPatch(new[] { R(0, 0, 10), R(4, 4, 2) }) { SpatialRef = sr };
        Assert.Equal(2, new MultiPatch(patch.ToString()).Rings.Length);
    }

    [Fact]
    public void WriteXmlWritesTheCurrentSpatialReferenceAndLeavesNoTempFiles()
    {
        // Starts the window one second early so files written at the start of the test still count
        // despite the resolution of file timestamps.
        var started = System.DateTime.UtcNow.AddSeconds(-1);
        var ds = CitiesDataSet();
        // The "N" format gives a GUID with no separators, text unique enough that finding it in a
        // temp file can only come from this test.
        string wkt = System.Guid.NewGuid().ToString("N");
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(sb)) ds.WriteXml(w);
        // The spatial reference is changed after a first write, so the second write must use the
        // new WKID and WKT, not values kept from the first.
        ds.FeatureClasses[0].SpatialRef.WKID = 4269;
        ds.FeatureClasses[0].SpatialRef.WKT = wkt;
        sb.Clear();
        using (var w = XmlWriter.Create(sb)) ds.WriteXml(w);

        var copy = new GeoDataSet("Copy");
        copy.ReadXml(XmlReader.Create(new System.IO.StringReader(sb.ToString())));
        Assert.Equal(4269, copy.FeatureClasses[0].SpatialRef.WKID);
        Assert.Equal(wkt, copy.FeatureClasses[0].SpatialRef.WKT);

        // Neither writing nor reading the class info leaves a temp file behind.
        var dir = new System.IO.DirectoryInfo(System.IO.Path.GetTempPath());
        Assert.DoesNotContain(dir.GetFiles("tmp*").Where(f => f.LastWriteTimeUtc >= started),
            f => { try { return System.IO.File.ReadAllText(f.FullName).Contains(wkt); } catch (System.Exception) { return false; } });
    }

    [Fact]
    public void DropSpatialIndexKeepsPendingEdits()
    {
        var ds = CitiesDataSet();
        var fc = ds.FeatureClasses[0];
        fc.DropSpatialIndex();
        // The dataset holds the index as a table named after the class and its shape column;
        // dropping the index must remove that table.
        Assert.False(ds.Tables.Contains("Cities_SHAPE_Index"));
        Assert.True(ds.HasChanges());
        // The rows, still Added because nothing accepted them, must stay Added.
        Assert.Equal(System.Data.DataRowState.Added, fc.Rows[0].RowState);
    }

    [Fact]
    public void FeaturesAreFoundInAList()
    {
        var features = CitiesDataSet().FeatureClasses[0].Features;
        // List.Remove finds the item through Equals, so true shows that the collection equals
        // itself.
        Assert.True(new System.Collections.Generic.List<GeoDataFeatureCollection> { features }.Remove(features));
    }

    [Fact]
    public void ColumnAndUnnamedParameterFormatAsText()
    {
        var doc = new XmlDocument();
        // ToString of a column gives XML whose root element holds the column name as its text.
        doc.LoadXml(new GeoDataColumn { ColumnName = "Shape" }.ToString());
        Assert.Equal("Shape", doc.DocumentElement.InnerText);
        Assert.Equal("", new GeoDataParameter().ToString());
    }

    [Fact]
    public void EqualPointsAndCollectionsCompareEqual()
    {
        Assert.True(P(1, 2) == P(1, 2));
        Assert.False(P(1, 2) != P(1, 2));
        Assert.True(Point.Empty == Point.Empty);
        Assert.False(P(1, 2) == P(1, 3));

        Path first = Line(P(0, 0), P(1, 1)).Paths[0], second = Line(P(0, 0), P(1, 1)).Paths[0];
        // Two separate point collections with the same points compare equal by value.
        Assert.True(first.Points.Equals(second.Points));
        Assert.False(first.Equals(Line(P(0, 0), P(1, 2)).Paths[0]));

        var multi = Multi(P(1, 1), P(2, 2));
        Assert.True(multi.Equals(multi));
        Assert.True(multi.Equals(Multi(P(1, 1), P(2, 2))));
        Assert.False(multi.Equals(Multi(P(1, 1), P(2, 3))));
    }

    [Fact]
    public void EmptyEnvelopesAreEqual()
    {
        Assert.True(Envelope.Empty == Envelope.Empty);
        // An envelope whose UpperLeft is Point.Empty must compare equal to Envelope.Empty.
        Assert.False(Envelope.Empty != new Envelope { UpperLeft = Point.Empty });
    }

    /// <summary>
    /// XmlSerializer needs a public type with public members. Count is declared last, so it is only
    /// read back if each GeoData value reads exactly its own element and stops there.
    /// </summary>
    public class Holder
    {
        public GeoDataString Name;
        public GeoDataGuid Id;
        public GeoDataBinary Data;
        public int Count;
    }

    [Fact]
    public void StringGuidAndBinaryValuesLeaveTheFollowingMembersToBeRead()
    {
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Holder));
        var guid = System.Guid.NewGuid();
        var text = new System.IO.StringWriter();
        serializer.Serialize(text, new Holder { Name = new GeoDataString("Moncton"), Id = new GeoDataGuid(guid), Data = new GeoDataBinary(new byte[] { 1, 2 }), Count = 3 });

        var copy = (Holder)serializer.Deserialize(new System.IO.StringReader(text.ToString()));
        Assert.Equal("Moncton", copy.Name.Value);
        Assert.Equal(guid, copy.Id.Value);
        Assert.Equal(new byte[] { 1, 2 }, copy.Data.Value);
        Assert.Equal(3, copy.Count);
    }

    /// <summary>
    /// Unsafe because the extents come back through pointers to stack locals; the project must
    /// allow unsafe code to compile it.
    /// </summary>
    static unsafe double[] MZExtents(IGeometry g)
    {
        double mMin, mMax, zMin, zMax;
        g.GetMExtent(&mMin, &mMax);
        g.GetZExtent(&zMin, &zMax);
        return new[] { mMin, mMax, zMin, zMax };
    }

    [Fact]
    public void MAndZExtentsSpanOnlyTheValuesSeen()
    {
        Path path = new Path();
        Ring ring = new Ring();
        foreach (var p in new[] { new Point(0, 0, 5, -2), new Point(1, 1, 8, -5) })
        {
            path.Add(p);
            ring.Add(p);
        }
        // M runs 5..8 and Z runs -5..-2 over the two points, in the order mMin, mMax, zMin, zMax.
        var expected = new[] { 5.0, 8, -5, -2 };
        Assert.Equal(expected, MZExtents(new Polyline(new[] { path })));
        Assert.Equal(expected, MZExtents(new Polygon(new[] { ring })));
        Assert.Equal(expected, MZExtents(new MultiPatch(new[] { ring })));
        Assert.Equal(expected, MZExtents(Multi(new Point(0, 0, 5, -2), new Point(1, 1, 8, -5))));
        // A shape with no points reports NaN for all four extent values.
        Assert.All(MZExtents(new Polygon()), v => Assert.True(double.IsNaN(v)));
        Assert.All(MZExtents(new MultiPoint()), v => Assert.True(double.IsNaN(v)));
    }

    [Fact]
    public void ShapesWithMorePartsAreNotEqual()
    {
        var sr = new GeographicCoordinateSystem { WKID = 4326 };
        Ring r1 = R(0, 0, 10), r2 = R(4, 4, 2);
        // Both paths are empty, so the two polylines differ only in how many parts they hold.
        Path p1 = new Path(), p2 = new Path();
        var polygons = new[] { new Polygon(new[] { r1 }) { SpatialRef = sr }, new Polygon(new[] { r1, r2 }) { SpatialRef = sr } };
        var patches = new[] { new MultiPatch(new[] { r1 }) { SpatialRef = sr }, new MultiPatch(new[] { r1, r2 }) { SpatialRef = sr } };
        var lines = new[] { new Polyline(new[] { p1 }) { SpatialRef = sr }, new Polyline(new[] { p1, p2 }) { SpatialRef = sr } };
        foreach (var pair in new object[][] { polygons, patches, lines })
        {
            Assert.True(pair[0].Equals(pair[0]));
            // Checking both directions means equality cannot pass just because one shape's parts
            // are a prefix of the other's.
            Assert.False(pair[0].Equals(pair[1]));
            Assert.False(pair[1].Equals(pair[0]));
        }
    }

    static void AssertSameClone(IGeometry shape, IGeometry clone)
    {
        // The clone must share the same spatial reference instance, not an equal copy.
        Assert.Same(shape.SpatialRef, clone.SpatialRef);
        Assert.Equal(shape.ToString(), clone.ToString());
        Assert.Equal(shape.GetHashCode(), clone.GetHashCode());
    }

    [Fact]
    public void ClonesKeepSpatialReferenceAndFlags()
    {
        var sr = new GeographicCoordinateSystem { WKID = 4326, WKT = "GEOGCS[\"GCS_WGS_1984\"]" };
        var line = Line(P(0, 0), P(1, 1));
        line.SpatialRef = sr;
        line.HasZ = true;
        var polygon = new Polygon(new[] { R(0, 0, 10) }) { SpatialRef = sr, HasZ = true };
        var patch = new MultiPatch(new[] { R(0, 0, 10) }) { SpatialRef = sr, HasZ = true };

        var lineClone = (Polyline)line.Clone();
        var polygonClone = (Polygon)polygon.Clone();
        var patchClone = (MultiPatch)patch.Clone();
        AssertSameClone(line, lineClone);
        AssertSameClone(polygon, polygonClone);
        AssertSameClone(patch, patchClone);
        Assert.True(lineClone.HasZ && polygonClone.HasZ && patchClone.HasZ);
    }

    [Fact]
    public void ShapesWithoutSpatialReferenceHashAndKeepTheirWkt()
    {
        var set = new System.Collections.Generic.HashSet<object>();
        var polygon = Square(0, 0, 10);
        var line = Line(P(0, 0), P(1, 1));
        var patch = new MultiPatch(new[] { R(0, 0, 10) });
        foreach (var shape in new object[] { polygon, line, patch, polygon, line, patch })
            set.Add(shape);
        // Each shape is added twice as the same instance, so the set holds three, and shapes with
        // no spatial reference can still be hashed.
        Assert.Equal(3, set.Count);

        var sr = new GeographicCoordinateSystem { WKID = 4326, WKT = "GEOGCS[\"GCS_WGS_1984\"]" };
        polygon.SpatialRef = line.SpatialRef = patch.SpatialRef = sr;
        // Once the spatial reference is set, its WKT survives the text round trip.
        Assert.Equal(sr.WKT, new Polygon(polygon.ToString()).SpatialRef.WKT);
        Assert.Equal(sr.WKT, new Polyline(line.ToString()).SpatialRef.WKT);
        Assert.Equal(sr.WKT, new MultiPatch(patch.ToString()).SpatialRef.WKT);
    }

    [Fact]
    public void ShapeTextIsTheSameUnderAnyCulture()
    {
        var polygon = new Polygon(new[] { R(0.5, 0, 1) });
        string text = polygon.ToString();
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // de-DE writes decimals with a comma, so the shape text must not depend on the thread
        // culture, and 0.5 must still parse back.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.Equal(text, polygon.ToString());
            Assert.Equal(0.5, new Polygon(text).Rings[0].Points[0].X);
        }
        finally
        {
            // Restores the culture so later tests on the same thread are unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
