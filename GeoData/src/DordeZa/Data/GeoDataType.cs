/*
 * Numeric codes for the kinds of value a geographic data field holds; each code from 0 to 14 is
 * used once.
 */
using System;

namespace DordeZa.Data
{
    public enum GeoDataType
    {
        Char = 14,
        Boolean = 13,
        Byte = 12,
        GlobalID = 11,
        GUID = 10,
        Raster = 9,
        Blob = 8,
        OID = 6,
        Date = 5,
        Float = 2,
        Geometry = 7,
        String = 4,
        Double = 3,
        Int32 = 1,
        Int16 = 0
    }
}
