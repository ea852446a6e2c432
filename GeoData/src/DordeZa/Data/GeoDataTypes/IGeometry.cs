/*
 * Contract for a geometry that reports its bounds and shape kind, carries a spatial reference, and
 * converts to SQL Server spatial types.
 */
using Proxies;
using Microsoft.SqlServer.Types;

namespace DordeZa.Data.GeoDataTypes
{
    unsafe public interface IGeometry
    {
        /// <summary>
        /// Results are written through caller-supplied pointers, so callers need an unsafe context
        /// and four writable doubles.
        /// </summary>
        void GetExtent(double* XMin, double* YMin, double* XMax, double* YMax);
        void GetMExtent(double* mMin, double* mMax);
        void GetZExtent(double* zMin, double* zMax);
        GeometryType GeometryType { get; }
        SpatialReference SpatialRef { get; set; }
        SqlGeometry ToSqlGeometry();
        SqlGeography ToSqlGeography();
    }
}
