/*
 * Shape kinds a geometry reports, serialized to XML under fixed names that match the member names
 * except for the multipoint one.
 */
using System.Xml.Serialization;

namespace DordeZa.Data
{
    [XmlType(TypeName = "GeometryType")]
    public enum GeometryType
    {
        [XmlEnum("GeometryTypeNull")]
        GeometryTypeNull = 6,
        [XmlEnum("GeometryTypeMultiPatch")]
        GeometryTypeMultiPatch = 5,
        [XmlEnum("GeometryTypeEnvelope")]
        GeometryTypeEnvelope = 4,
        [XmlEnum("GeometryTypePolygon")]
        GeometryTypePolygon = 3,
        [XmlEnum("GeometryTypePolyline")]
        GeometryTypePolyline = 2,
        /// <summary>
        /// The XML name has a lower-case p, so serialized text reads GeometryTypeMultipoint, not
        /// the member spelling GeometryTypeMultiPoint.
        /// </summary>
        [XmlEnum("GeometryTypeMultipoint")]
        GeometryTypeMultiPoint = 1,
        [XmlEnum("GeometryTypePoint")]
        GeometryTypePoint = 0
    }
}
