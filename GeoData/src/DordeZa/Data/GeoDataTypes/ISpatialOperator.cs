/*
 * Predicate tests of one geometry against another, each returning a bool that interop marshals as
 * a single byte.
 */
using System.Runtime.InteropServices;

namespace DordeZa.Data.GeoDataTypes
{
    public interface ISpatialOperator
    {
        /// <summary>
        /// UnmanagedType.U1 sends the bool across the interop boundary as one byte rather than the
        /// default four-byte Win32 BOOL, so native callers must read one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Intersects(IGeometry pGeometry);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Overlaps(IGeometry pGeometry);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Crosses(IGeometry pGeometry);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Contains(IGeometry pGeometry);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Within(IGeometry pGeometry);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Touches(IGeometry pGeometry);
        [return: MarshalAs(UnmanagedType.U1)]
        bool Disjoint(IGeometry pGeometry);
    }
}
