/*
 * Kinds of ring or triangle part within a multipatch surface, serialized to XML under names
 * identical to the member names.
 */
using System.Xml.Serialization;

namespace DordeZa.Data
{
    [XmlType(TypeName = "MPRingType")]
    public enum MPRingType
    {
        [XmlEnum("MPRing")]
        MPRing = 5,
        [XmlEnum("MPFirstRing")]
        MPFirstRing = 4,
        [XmlEnum("MPInnerRing")]
        MPInnerRing = 3,
        [XmlEnum("MPOuterRing")]
        MPOuterRing = 2,
        [XmlEnum("MPTriangleFan")]
        MPTriangleFan = 1,
        [XmlEnum("MPTriangleStrip")]
        MPTriangleStrip = 0
    }
}
