/*
 * Connects the provider to the File Geodatabase API through static helpers that share no state:
 * they turn API result codes into exceptions, release tables, cursors and rows, map field
 * definitions to reader column types, and read and write row values. Reading goes through
 * GetFileGDBValue, which calls ShapeToGeometry for shape bytes. Writing goes through
 * SetFileGDBValue, which unwraps the GeoData wrappers and calls GeometryToShape for the shape
 * field. The two shape converters share one byte layout, so a Z shape written with M can be read
 * back with its M values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DordeZa.Data;
using DordeZa.Data.FileGDBClient;
using DordeZa.Data.GeoDataTypes;
using Path = DordeZa.Data.GeoDataTypes.Path;

/// <summary>
/// The glue between the provider and the File Geodatabase API: releasing its objects, reading and
/// writing row values, turning its error codes into FileGDBException.
/// </summary>
internal static class FileGDBGlue
{
    /// <summary>
    /// Raises a FileGDBException for a negative code; other codes pass.
    /// </summary>
    internal static int Check(int hr)
    {
        // Codes of zero or more come back unchanged so callers can still test them; the reader's
        // loops, for example, stop when Next returns anything other than 0.
        if (hr < 0)
        {
            ThrowFileGDBError(hr);
        }
        return hr;
    }

    internal static void ThrowFileGDBError(int hr)
    {
        string desc;
        // The API's text for the code goes into the exception together with the code itself.
        FileGDBAPI.ErrorInfo.GetErrorDescription(hr, out desc);
        throw new FileGDBException(hr, desc);
    }

    internal static unsafe void CloseWorkspace(FileGDBAPI.Geodatabase* pWorkspace)
    {
        FileGDBAPI.GeodatabaseManagement.CloseGeodatabase(pWorkspace);
    }

    internal static unsafe void CloseTable(FileGDBAPI.Geodatabase* pGDB, FileGDBAPI.Table* pTable)
    {
        pGDB->CloseTable(pTable);
    }

    internal static unsafe void DestroyTable(FileGDBAPI.Table* pTable)
    {
        pTable->Destroy();
    }

    internal static unsafe void CloseCursor(FileGDBAPI.EnumRows* pCursor)
    {
        pCursor->Close();
    }

    internal static unsafe void DestroyEnumRows(FileGDBAPI.EnumRows* pCursor)
    {
        pCursor->Destroy();
    }

    internal static unsafe void DestroyRow(FileGDBAPI.Row* pRow)
    {
        // The row is destroyed first and only then is its memory freed; the pointer must not be
        // used after this call.
        pRow->Destroy();
        Free(pRow);
    }

    internal static unsafe FileGDBAPI.Table* OpenTable(FileGDBAPI.Geodatabase* pGDB, string path)
    {
        FileGDBAPI.Table* pTable;
        Check(pGDB->OpenTable(path, out pTable));
        return pTable;
    }

    internal static unsafe void ReleaseTable(FileGDBAPI.Geodatabase* pGDB, FileGDBAPI.Table* pTable)
    {
        // Close, destroy, then free, in that order; callers run this once per table, in finally
        // blocks, and the pointer is dead afterwards.
        CloseTable(pGDB, pTable);
        DestroyTable(pTable);
        Free(pTable);
    }

    internal static unsafe void ReleaseCursor(FileGDBAPI.EnumRows* pCursor)
    {
        CloseCursor(pCursor);
        DestroyEnumRows(pCursor);
        Free(pCursor);
    }

    /// <summary>
    /// Frees the memory of an API object after it was destroyed.
    /// </summary>
    internal static unsafe void Free(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    internal static unsafe void SetDefaultSubtypeCode(FileGDBAPI.Table* pTable, int code)
    {
        Check(pTable->SetDefaultSubtypeCode(code));
    }

    internal static unsafe int DisableSubtypes(FileGDBAPI.Table* pTable)
    {
        // Unlike SetDefaultSubtypeCode, the result code is returned unchecked and the caller
        // decides what to do with it.
        return pTable->DisableSubtypes();
    }

    /// <summary>
    /// The CLR type a reader column gets for a field.
    /// </summary>
    internal static Type GetFieldType(Proxies.Field field)
    {
        switch (field.Type)
        {
            case Proxies.esriFieldType.esriFieldTypeSmallInteger: return typeof(short);
            case Proxies.esriFieldType.esriFieldTypeOID:
            case Proxies.esriFieldType.esriFieldTypeInteger: return typeof(int);
            case Proxies.esriFieldType.esriFieldTypeSingle: return typeof(float);
            case Proxies.esriFieldType.esriFieldTypeDouble: return typeof(double);
            case Proxies.esriFieldType.esriFieldTypeDate: return typeof(DateTime);
            case Proxies.esriFieldType.esriFieldTypeGUID:
            case Proxies.esriFieldType.esriFieldTypeGlobalID: return typeof(GeoDataGuid);
            case Proxies.esriFieldType.esriFieldTypeBlob:
            case Proxies.esriFieldType.esriFieldTypeRaster: return typeof(GeoDataBinary);
            case Proxies.esriFieldType.esriFieldTypeGeometry:
                // A geometry field with no GeometryDef is typed as Point, the same as any geometry
                // type not listed below.
                switch (field.GeometryDef == null ? Proxies.esriGeometryType.esriGeometryPoint : field.GeometryDef.GeometryType)
                {
                    case Proxies.esriGeometryType.esriGeometryMultipoint: return typeof(MultiPoint);
                    case Proxies.esriGeometryType.esriGeometryPolyline: return typeof(Polyline);
                    case Proxies.esriGeometryType.esriGeometryPolygon: return typeof(Polygon);
                    case Proxies.esriGeometryType.esriGeometryMultiPatch: return typeof(MultiPatch);
                    default: return typeof(Point);
                }
            // Every other field type, string included, reads as GeoDataString.
            default: return typeof(GeoDataString);
        }
    }

    /// <summary>
    /// Reads one value of the current row as the reader's column type; a null value gives DBNull.
    /// </summary>
    internal static unsafe object GetFileGDBValue(FileGDBAPI.Row* pRow, Type itemType, string fieldName, bool isOID, bool isShapeField, Proxies.SpatialReference sr)
    {
        // The OID and the shape are read by their own API calls and not by field name; the OID
        // test comes first.
        if (isOID)
        {
            int oid;
            Check(pRow->GetOID(out oid));
            return oid;
        }
        if (isShapeField)
        {
            byte[] shape;
            Check(pRow->GetGeometry(out shape));
            // A null or too-short shape buffer gives a null geometry, which the reader sees as
            // DBNull.
            return (object)ShapeToGeometry(shape, sr) ?? DBNull.Value;
        }
        object value;
        Check(pRow->GetValue(fieldName, out value));
        if (value == null)
        {
            return DBNull.Value;
        }
        // The conversion is picked by column type: wrappers first, then a byte[] value in a column
        // not typed as binary is decoded as a shape, and anything else goes through
        // Convert.ChangeType (an int for a short column becomes short, and overflow throws).
        if (itemType == typeof(GeoDataString))
            return new GeoDataString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        if (itemType == typeof(GeoDataGuid))
            return new GeoDataGuid((Guid)value);
        if (itemType == typeof(GeoDataBinary))
            return new GeoDataBinary((byte[])value);
        if (value is byte[])
            return ShapeToGeometry((byte[])value, sr);
        return Convert.ChangeType(value, itemType, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Sets one field of a row from a provider value: a geometry becomes a shape buffer with the
    /// Z and M of the shape field's GeometryDef, the GeoData wrappers give their plain values,
    /// DBNull and null set the field null.
    /// </summary>
    internal static unsafe void SetFileGDBValue(FileGDBAPI.Row* pRow, string fieldName, Proxies.GeometryDef geometryDef, object value)
    {
        // Unwrapping comes before the null test, so a wrapper holding null also sets the field
        // null.
        if (value is GeoDataString)
            value = ((GeoDataString)value).Value;
        else if (value is GeoDataGuid)
            value = ((GeoDataGuid)value).Value;
        else if (value is GeoDataBinary)
            value = ((GeoDataBinary)value).Value;
        if (value == null || value == DBNull.Value)
        {
            Check(pRow->SetNull(fieldName));
        }
        else if (geometryDef != null)
        {
            // A GeometryDef marks the shape field; SetGeometry takes no field name, and a value
            // that is not an IGeometry makes the cast throw.
            Check(pRow->SetGeometry(GeometryToShape((IGeometry)value, geometryDef.HasZ, geometryDef.HasM)));
        }
        else
        {
            Check(pRow->SetValue(fieldName, value));
        }
    }

    /// <summary>
    /// Builds a geometry from an Esri shape buffer (the shapefile record layout); null for a null
    /// shape.
    /// </summary>
    internal static IGeometry ShapeToGeometry(byte[] shape, Proxies.SpatialReference sr)
    {
        // A buffer too short to hold the leading type integer counts as a null shape.
        if (shape == null || shape.Length < 4)
            return null;
        BinaryReader r = new BinaryReader(new MemoryStream(shape));
        int type = r.ReadInt32();
        // Shapefile type codes: 11, 13, 15, 18 and 31 carry Z, and 21 to 28 carry M; for example,
        // 13 gives hasZ and a polyline.
        bool hasZ = type == 11 || type == 13 || type == 15 || type == 18 || type == 31;
        bool hasM = type >= 21 && type <= 28;
        if (type == 1 || type == 11 || type == 21)
        {
            double x = r.ReadDouble(), y = r.ReadDouble();
            double z = hasZ ? r.ReadDouble() : double.NaN;
            // A Z point may carry an optional M: a 28-byte PointZ buffer ends after Z and M is
            // NaN, while a 36-byte one yields M.
            double m = (hasM || (hasZ && r.BaseStream.Position < shape.Length)) ? r.ReadDouble() : double.NaN;
            Point pt = new Point(x, y, m, z);
            pt.SpatialRef = sr;
            return pt;
        }
        // The modulo folds the Z and M variants onto the base kind (13 and 23 give 3, 25 gives 5,
        // 28 gives 8); 31 would fold to 1, so it is kept as is.
        int kind = type == 31 ? 31 : type % 10;
        if (kind != 3 && kind != 5 && kind != 8 && kind != 31)
            return null;
        // Skips the four-double bounding box; it is not needed to rebuild the points.
        r.ReadBytes(32);
        // A multipoint has no part count and no part starts, so its points form one part and
        // parts[0] keeps its default start of 0.
        int numParts = kind == 8 ? 1 : r.ReadInt32();
        int numPoints = r.ReadInt32();
        int[] parts = new int[numParts];
        int[] partTypes = new int[numParts];
        for (int i = 0; kind != 8 && i < numParts; i++)
            parts[i] = r.ReadInt32();
        // For a multipatch, one part type per part follows the part starts.
        for (int i = 0; kind == 31 && i < numParts; i++)
            partTypes[i] = r.ReadInt32();
        double[] xy = new double[numPoints * 2];
        double[] zs = new double[numPoints];
        double[] ms = new double[numPoints];
        for (int i = 0; i < xy.Length; i++)
            xy[i] = r.ReadDouble();
        ReadOrdinates(r, shape.Length, hasZ, zs);
        // M values are also tried for Z shapes, whose M block is optional; ReadOrdinates leaves
        // NaNs when the block is absent.
        ReadOrdinates(r, shape.Length, hasM || hasZ, ms);
        // A Z shape counts as having M only when the M block was read and its first value is a
        // number.
        hasM = hasM || (hasZ && numPoints > 0 && !double.IsNaN(ms[0]));
        Point[][] rings = new Point[numParts][];
        for (int p = 0; p < numParts; p++)
        {
            // Each part runs from its own start to the next part's start, or to numPoints for the
            // last part: starts {0, 4} with 9 points give parts of 4 and 5 points.
            int end = p + 1 < numParts ? parts[p + 1] : numPoints;
            rings[p] = new Point[end - parts[p]];
            for (int i = parts[p]; i < end; i++)
                rings[p][i - parts[p]] = new Point(xy[2 * i], xy[2 * i + 1], ms[i], zs[i]);
        }
        IGeometry geometry;
        if (kind == 8)
        {
            MultiPoint multiPoint = new MultiPoint();
            multiPoint.AddPoints(rings[0]);
            multiPoint.HasZ = hasZ;
            multiPoint.HasM = hasM;
            geometry = multiPoint;
        }
        else if (kind == 3)
        {
            Polyline polyline = new Polyline();
            foreach (Point[] part in rings)
            {
                Path path = new Path();
                foreach (Point pt in part)
                    path.Add(pt);
                polyline.Add(path);
            }
            polyline.HasZ = hasZ;
            polyline.HasM = hasM;
            geometry = polyline;
        }
        else
        {
            Polygon polygon = kind == 5 ? new Polygon() : null;
            MultiPatch multiPatch = kind == 31 ? new MultiPatch() : null;
            for (int p = 0; p < numParts; p++)
            {
                Ring ring = new Ring();
                foreach (Point pt in rings[p])
                    ring.Add(pt);
                if (multiPatch != null)
                {
                    ring.RingType = (MPRingType)partTypes[p];
                    multiPatch.Add(ring);
                }
                else
                    polygon.Add(ring);
            }
            if (polygon != null)
            {
                polygon.HasZ = hasZ;
                polygon.HasM = hasM;
                geometry = polygon;
            }
            else
            {
                // A multipatch is always flagged Z; its M flag is left unset.
                multiPatch.HasZ = true;
                geometry = multiPatch;
            }
        }
        geometry.SpatialRef = sr;
        return geometry;
    }

    /// <summary>
    /// Reads a range and one ordinate per point when the buffer holds them, otherwise NaNs.
    /// </summary>
    private static void ReadOrdinates(BinaryReader r, int length, bool present, double[] values)
    {
        // The 16-byte range plus 8 bytes per point must fit in what remains; for 3 points that
        // means 40 bytes from the current position.
        present = present && r.BaseStream.Position + 16 + 8 * values.Length <= length;
        if (present)
            r.ReadBytes(16);
        for (int i = 0; i < values.Length; i++)
            values[i] = present ? r.ReadDouble() : double.NaN;
    }

    /// <summary>
    /// Writes a geometry as an Esri shape buffer, with Z and M ordinates as asked (NaN where a
    /// point has none).
    /// </summary>
    internal static byte[] GeometryToShape(IGeometry geometry, bool hasZ, bool hasM)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter w = new BinaryWriter(stream);
        if (geometry is Point)
        {
            Point pt = (Point)geometry;
            // Code 11 is used when Z is asked, else 21 when M is asked, else 1; with both, M
            // follows Z, which ShapeToGeometry reads as the optional M.
            w.Write(hasZ ? 11 : hasM ? 21 : 1);
            w.Write(pt.X);
            w.Write(pt.Y);
            if (hasZ)
                w.Write(pt.Z);
            if (hasM)
                w.Write(pt.M);
            return stream.ToArray();
        }
        // The parts of any non-point geometry are flattened into one point list, and each part is
        // remembered by its length.
        List<Point[]> parts = new List<Point[]>();
        List<int> partTypes = new List<int>();
        int kind;
        if (geometry is MultiPoint)
        {
            MultiPoint multiPoint = (MultiPoint)geometry;
            parts.Add(multiPoint.Points);
            kind = 8;
        }
        else if (geometry is Polyline)
        {
            Polyline polyline = (Polyline)geometry;
            foreach (Path path in polyline.Paths)
                parts.Add(path.Points.Points.ToArray());
            kind = 3;
        }
        else if (geometry is Polygon)
        {
            Polygon polygon = (Polygon)geometry;
            foreach (Ring ring in polygon.Rings)
                parts.Add(ring.Points.Points.ToArray());
            kind = 5;
        }
        else if (geometry is MultiPatch)
        {
            MultiPatch multiPatch = (MultiPatch)geometry;
            foreach (Ring ring in multiPatch.Rings)
            {
                parts.Add(ring.Points.Points.ToArray());
                partTypes.Add((int)ring.RingType);
            }
            kind = 31;
            // A multipatch is always written with a Z block.
            hasZ = true;
        }
        else
        {
            throw new NotSupportedException(geometry.GeometryType.ToString());
        }
        List<Point> points = new List<Point>();
        foreach (Point[] part in parts)
            points.AddRange(part);
        // Z adds 10 to the kind and M alone adds 20: a polygon with Z is 15, a polygon with only M
        // is 25; a multipatch is always 31.
        w.Write(kind == 31 ? 31 : hasZ ? kind + 10 : hasM ? kind + 20 : kind);
        WriteRange(w, points, p => p.X, p => p.Y);
        // A multipoint writes no part count or part starts, which matches what ShapeToGeometry
        // expects for kind 8.
        if (kind != 8)
            w.Write(parts.Count);
        w.Write(points.Count);
        // Starts add up the part lengths, so parts of 4 and 5 points give starts 0 and 4.
        for (int i = 0, start = 0; kind != 8 && i < parts.Count; start += parts[i].Length, i++)
            w.Write(start);
        foreach (int partType in partTypes)
            w.Write(partType);
        foreach (Point pt in points)
        {
            w.Write(pt.X);
            w.Write(pt.Y);
        }
        if (hasZ)
            WriteOrdinates(w, points, p => p.Z);
        if (hasM)
            WriteOrdinates(w, points, p => p.M);
        return stream.ToArray();
    }

    private static void WriteRange(BinaryWriter w, List<Point> points, Func<Point, double> x, Func<Point, double> y)
    {
        // With no points, the minimums stay MaxValue and the maximums stay MinValue, and they are
        // written that way.
        double xMin = double.MaxValue, yMin = double.MaxValue, xMax = double.MinValue, yMax = double.MinValue;
        foreach (Point pt in points)
        {
            xMin = Math.Min(xMin, x(pt)); xMax = Math.Max(xMax, x(pt));
            yMin = Math.Min(yMin, y(pt)); yMax = Math.Max(yMax, y(pt));
        }
        w.Write(xMin); w.Write(yMin); w.Write(xMax); w.Write(yMax);
    }

    /// <summary>
    /// Writes min, max, then one value per point, the layout ReadOrdinates expects.
    /// </summary>
    private static void WriteOrdinates(BinaryWriter w, List<Point> points, Func<Point, double> ordinate)
    {
        double min = double.MaxValue, max = double.MinValue;
        foreach (Point pt in points)
        {
            // Math.Min and Math.Max return NaN when either argument is NaN, so a single point
            // without this ordinate makes the written range NaN.
            min = Math.Min(min, ordinate(pt));
            max = Math.Max(max, ordinate(pt));
        }
        w.Write(min);
        w.Write(max);
        foreach (Point pt in points)
            w.Write(ordinate(pt));
    }
}
