/*
 * Codes naming the spatial relationship a query tests, running from undefined at zero up to
 * disjoint at nine.
 */
namespace DordeZa.Data
{
    public enum SpatialRelType
    {
        SpatialRelDisjoint = 9,
        SpatialRelContains = 8,
        SpatialRelWithin = 7,
        SpatialRelCrosses = 6,
        SpatialRelOverlaps = 5,
        SpatialRelTouches = 4,
        SpatialRelIndexIntersects = 3,
        SpatialRelEnvelopeIntersects = 2,
        SpatialRelIntersects = 1,
        SpatialRelUndefined = 0
    }
}
