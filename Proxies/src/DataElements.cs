using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Proxies
{
    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public abstract class Name
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class PropertySet
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    [XmlInclude(typeof(GeographicCoordinateSystem))]
    [XmlInclude(typeof(ProjectedCoordinateSystem))]
    public abstract class SpatialReference
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string WKT { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int WKID { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class GeographicCoordinateSystem : SpatialReference
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class ProjectedCoordinateSystem : SpatialReference
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    [XmlInclude(typeof(DEWorkspace))]
    [XmlInclude(typeof(DEDataset))]
    [XmlInclude(typeof(DEGeoDataset))]
    [XmlInclude(typeof(DEFeatureDataset))]
    [XmlInclude(typeof(DETable))]
    [XmlInclude(typeof(DEFeatureClass))]
    [XmlInclude(typeof(DERasterCatalog))]
    [XmlInclude(typeof(DERelationshipClass))]
    [XmlInclude(typeof(DEGeometricNetwork))]
    [XmlInclude(typeof(DENetworkDataset))]
    [XmlInclude(typeof(DERepresentationClass))]
    public abstract class DataElement
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string CatalogPath { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Name { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DEWorkspace : DataElement
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DEDataset : DataElement
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriDatasetType DatasetType { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DEGeoDataset : DEDataset
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public SpatialReference SpatialReference { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DEFeatureDataset : DEGeoDataset
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DETable : DEDataset
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool HasOID { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string OIDFieldName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public Fields Fields { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public Indexes Indexes { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool HasGlobalID { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string GlobalIDFieldName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string SubtypeFieldName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int DefaultSubtypeCode { get; set; }

        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Subtype", Form=XmlSchemaForm.Unqualified)]
        public Subtype[] Subtypes { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DEFeatureClass : DETable
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriFeatureType FeatureType { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriGeometryType ShapeType { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ShapeFieldName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool HasM { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool HasZ { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public SpatialReference SpatialReference { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DERasterCatalog : DEFeatureClass
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DERelationshipClass : DEDataset
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool IsComposite { get; set; }

        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("RelationshipClassKey", Form=XmlSchemaForm.Unqualified)]
        public RelationshipClassKey[] OriginClassKeys { get; set; }

        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("RelationshipClassKey", Form=XmlSchemaForm.Unqualified)]
        public RelationshipClassKey[] DestinationClassKeys { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DEGeometricNetwork : DEGeoDataset
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DENetworkDataset : DEGeoDataset
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class DERepresentationClass : DEDataset
    {
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class RelationshipClassKey
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ObjectKeyName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ClassKeyName { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class Fields
    {
        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Field", Form=XmlSchemaForm.Unqualified)]
        public Field[] FieldArray { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class Field
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriFieldType Type { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool IsNullable { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int Length { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int Precision { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int Scale { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool Required { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool Editable { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool DomainFixed { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public GeometryDef GeometryDef { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string AliasName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ModelName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public object DefaultValue { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class GeometryDef
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriGeometryType GeometryType { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool HasM { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool HasZ { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public SpatialReference SpatialReference { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double GridSize0 { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class Indexes
    {
        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Index", Form=XmlSchemaForm.Unqualified)]
        public Index[] IndexArray { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class Index
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool IsUnique { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool IsAscending { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public Fields Fields { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class Subtype
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string SubtypeName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int SubtypeCode { get; set; }

        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("SubtypeFieldInfo", Form=XmlSchemaForm.Unqualified)]
        public SubtypeFieldInfo[] FieldInfos { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class SubtypeFieldInfo
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string FieldName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string DomainName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public object DefaultValue { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    [XmlInclude(typeof(CodedValueDomain))]
    [XmlInclude(typeof(RangeDomain))]
    public abstract class Domain
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string DomainName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriFieldType FieldType { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriMergePolicyType MergePolicy { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriSplitPolicyType SplitPolicy { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Description { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class CodedValueDomain : Domain
    {
        [XmlArray(Form=XmlSchemaForm.Unqualified)]
        [XmlArrayItem("CodedValue", Form=XmlSchemaForm.Unqualified)]
        public CodedValue[] CodedValues { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class CodedValue
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Name { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public object Code { get; set; }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class RangeDomain : Domain
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public object MaxValue { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public object MinValue { get; set; }
    }
    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriWorkspaceType
    {
        esriFileSystemWorkspace,
        esriLocalDatabaseWorkspace,
        esriRemoteDatabaseWorkspace
    }
}
