using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Proxies
{
    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, DesignerCategory("code"), DebuggerStepThrough]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class WorkspaceName : Name
    {
        private bool workspaceTypeFieldSpecified;
        
        private string pathNameField;
        
        private string browseNameField;
        
        private string workspaceFactoryProgIDField;
        
        private esriWorkspaceType workspaceTypeField;
        
        private PropertySet connectionPropertiesField;
        
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string PathName
        {
            get
            {
                return this.pathNameField;
            }
            set
            {
                this.pathNameField = value;
            }
        }
        
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string BrowseName
        {
            get
            {
                return this.browseNameField;
            }
            set
            {
                this.browseNameField = value;
            }
        }
        
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string WorkspaceFactoryProgID
        {
            get
            {
                return this.workspaceFactoryProgIDField;
            }
            set
            {
                this.workspaceFactoryProgIDField = value;
            }
        }
        
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public esriWorkspaceType WorkspaceType
        {
            get
            {
                return this.workspaceTypeField;
            }
            set
            {
                this.workspaceTypeField = value;
            }
        }
        
        [XmlIgnore]
        public bool WorkspaceTypeSpecified
        {
            get
            {
                return workspaceTypeFieldSpecified;
            }
            set
            {
                workspaceTypeFieldSpecified = value;
            }
        }
        
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public PropertySet ConnectionProperties
        {
            get
            {
                return this.connectionPropertiesField;
            }
            set
            {
                this.connectionPropertiesField = value;
            }
        }
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriDEExpandType
    {
        esriDEExpandNone,
        esriDEExpandChildren,
        esriDEExpandDescendants
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriDatasetType
    {
        esriDTAny,
        esriDTContainer,
        esriDTGeo,
        esriDTFeatureDataset,
        esriDTFeatureClass,
        esriDTPlanarGraph,
        esriDTGeometricNetwork,
        esriDTText,
        esriDTTable,
        esriDTRelationshipClass,
        esriDTRasterDataset,
        esriDTRasterBand,
        esriDTTin,
        esriDTCadDrawing,
        esriDTRasterCatalog,
        esriDTTopology,
        esriDTToolbox,
        esriDTTool,
        esriDTNetworkDataset,
        esriDTTerrain,
        esriDTRepresentationClass,
        esriDTCadastralFabric,
        esriDTSchematicDataset,
        esriDTLocator,
        esriDTMap,
        esriDTLayer,
        esriDTStyle,
        esriDTMosaicDataset
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriFeatureType
    {
        esriFTSimple,
        esriFTSimpleJunction,
        esriFTSimpleEdge,
        esriFTComplexJunction,
        esriFTComplexEdge,
        esriFTAnnotation,
        esriFTCoverageAnnotation,
        esriFTDimension,
        esriFTRasterCatalogItem
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriFieldType
    {
        esriFieldTypeInteger,
        esriFieldTypeSmallInteger,
        esriFieldTypeDouble,
        esriFieldTypeSingle,
        esriFieldTypeString,
        esriFieldTypeDate,
        esriFieldTypeGeometry,
        esriFieldTypeOID,
        esriFieldTypeBlob,
        esriFieldTypeGlobalID,
        esriFieldTypeRaster,
        esriFieldTypeGUID,
        esriFieldTypeXML
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriFontDecoration
    {
        none,
        underline,
        [XmlEnum("line-through")]
        linethrough
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriFontStyle
    {
        normal,
        italic,
        oblique
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriFontWeight
    {
        normal,
        bold,
        bolder,
        lighter
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriGeometryType
    {
        esriGeometryPoint,
        esriGeometryMultipoint,
        esriGeometryPolyline,
        esriGeometryPolygon,
        esriGeometryMultiPatch
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriJobMessageType
    {
        esriJobMessageTypeInformative,
        esriJobMessageTypeWarning,
        esriJobMessageTypeError,
        esriJobMessageTypeEmpty,
        esriJobMessageTypeAbort
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriMaskStyle
    {
        esriMSNone,
        esriMSHalo
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriMergePolicyType
    {
        esriMPTSumValues,
        esriMPTAreaWeighted,
        esriMPTDefaultValue
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkAttributeDataType
    {
        esriNADTInteger,
        esriNADTFloat,
        esriNADTDouble,
        esriNADTBoolean
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkAttributeUnits
    {
        esriNAUUnknown,
        esriNAUInches,
        esriNAUPoints,
        esriNAUFeet,
        esriNAUYards,
        esriNAUMiles,
        esriNAUNauticalMiles,
        esriNAUMillimeters,
        esriNAUCentimeters,
        esriNAUMeters,
        esriNAUKilometers,
        esriNAUDecimalDegrees,
        esriNAUDecimeters,
        esriNAUSeconds,
        esriNAUMinutes,
        esriNAUHours,
        esriNAUDays
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkAttributeUnits2
    {
        Unknown,
        Inches,
        Feet,
        Yards,
        Miles,
        NauticalMiles,
        Millimeters,
        Centimeters,
        Meters,
        Kilometers,
        DecimalDegrees,
        Decimeters,
        Seconds,
        Minutes,
        Hours,
        Days
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkAttributeUsageType
    {
        esriNAUTCost,
        esriNAUTDescriptor,
        esriNAUTRestriction,
        esriNAUTHierarchy
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkClassAncillaryRole
    {
        esriNCARNone,
        esriNCARSourceSink
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkEdgeDirection
    {
        esriNEDNone,
        esriNEDAlongDigitized,
        esriNEDAgainstDigitized
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkElementType
    {
        esriNETJunction,
        esriNETEdge,
        esriNETTurn
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkRoadCategory
    {
        esriNRCNone,
        esriNRCLocal,
        esriNRCSecondary,
        esriNRCPrimary,
        esriNRCMajor,
        esriNRCAny
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkTurnAngleCategory
    {
        esriNTACStraight,
        esriNTACReverse,
        esriNTACRight,
        esriNTACLeft
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNetworkType
    {
        esriNTStreetNetwork,
        esriNTUtilityNetwork
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriNumericAlignmentEnum
    {
        esriAlignRight,
        esriAlignLeft
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRasterCompressionType
    {
        esriRasterCompressionUncompressed,
        esriRasterCompressionLZ77,
        esriRasterCompressionJPEG,
        esriRasterCompressionJPEG2000,
        esriRasterCompressionPackBits,
        esriRasterCompressionLZW,
        esriRasterCompressionRLE,
        esriRasterCompressionCCITTG3,
        esriRasterCompressionCCITTG4,
        esriRasterCompressionCCITTRLE
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRelCardinality
    {
        esriRelCardinalityOneToOne,
        esriRelCardinalityOneToMany,
        esriRelCardinalityManyToMany
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRelClassKey
    {
        esriRelClassKeyUndefined,
        esriRelClassKeyClassID,
        esriRelClassKeyClassCode
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRelExtractDirection
    {
        esriRelExtractDirectionForward,
        esriRelExtractDirectionBackward
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRelKeyRole
    {
        esriRelKeyRoleOriginPrimary,
        esriRelKeyRoleDestinationPrimary,
        esriRelKeyRoleOriginForeign,
        esriRelKeyRoleDestinationForeign
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRelKeyType
    {
        esriRelKeyTypeSingle,
        esriRelKeyTypeDual
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRelNotification
    {
        esriRelNotificationNone,
        esriRelNotificationForward,
        esriRelNotificationBackward,
        esriRelNotificationBoth
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriReplicaAccessType
    {
        esriReplicaAccessNone,
        esriReplicaChildReadOnly,
        esriReplicaBothReadWrite
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriReplicaModelType
    {
        esriModelTypeFullGeodatabase,
        esriModelTypeSimple
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriReplicaReconcilePolicyType
    {
        esriReplicaDetectConflicts,
        esriReplicaResolveConflictsInFavorOfImportedChanges,
        esriReplicaResolveConflictsInFavorOfDatabaseChanges,
        esriReplicaResolveConflictsNone
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriReplicaRole
    {
        esriReplicaRoleChild,
        esriReplicaRoleParent
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriReplicaState
    {
        esriReplicaStateSendingData,
        esriReplicaStateWaitingForData,
        esriReplicaStateSendingAcknowledgment,
        esriReplicaStateNone
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRoundingOptionEnum
    {
        esriRoundNumberOfDecimals,
        esriRoundNumberOfSignificantDigits
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriRowsType
    {
        esriRowsTypeFilter,
        esriRowsTypeAll,
        esriRowsTypeNone
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSearchOrder
    {
        esriSearchOrderSpatial,
        esriSearchOrderAttribute
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSimpleFillStyle
    {
        esriSFSSolid,
        esriSFSNull,
        esriSFSHorizontal,
        esriSFSVertical,
        esriSFSForwardDiagonal,
        esriSFSBackwardDiagonal,
        esriSFSCross,
        esriSFSDiagonalCross
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSimpleLineStyle
    {
        esriSLSSolid,
        esriSLSDash,
        esriSLSDot,
        esriSLSDashDot,
        esriSLSDashDotDot,
        esriSLSNull,
        esriSLSInsideFrame
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSimpleMarkerStyle
    {
        esriSMSCircle,
        esriSMSSquare,
        esriSMSCross,
        esriSMSX,
        esriSMSDiamond
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSimpleTextHorizontalAlignment
    {
        left,
        center,
        right,
        justified
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSimpleTextVerticalAlignment
    {
        top,
        middle,
        baseline,
        bottom
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSpatialRelEnum
    {
        esriSpatialRelUndefined,
        esriSpatialRelIntersects,
        esriSpatialRelEnvelopeIntersects,
        esriSpatialRelIndexIntersects,
        esriSpatialRelTouches,
        esriSpatialRelOverlaps,
        esriSpatialRelCrosses,
        esriSpatialRelWithin,
        esriSpatialRelContains,
        esriSpatialRelRelation
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriSplitPolicyType
    {
        esriSPTGeometryRatio,
        esriSPTDuplicate,
        esriSPTDefaultValue
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriTextCase
    {
        esriTCNormal,
        esriTCLowercase,
        esriTCAllCaps,
        esriTCSmallCaps
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriTextDirection
    {
        esriTDHorizontal,
        esriTDAngle,
        esriTDVertical
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriTextHorizontalAlignment
    {
        esriTHALeft,
        esriTHACenter,
        esriTHARight,
        esriTHAFull
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriTextPosition
    {
        esriTPNormal,
        esriTPSuperscript,
        esriTPSubscript
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriTextVerticalAlignment
    {
        esriTVATop,
        esriTVACenter,
        esriTVABaseline,
        esriTVABottom
    }

    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public enum esriTopologyRuleType
    {
        esriTRTAreaNoGaps,
        esriTRTAreaNoOverlap,
        esriTRTAreaCoveredByAreaClass,
        esriTRTAreaAreaCoverEachOther,
        esriTRTAreaCoveredByArea,
        esriTRTAreaNoOverlapArea,
        esriTRTLineCoveredByAreaBoundary,
        esriTRTLineInsideArea,
        esriTRTPointCoveredByAreaBoundary,
        esriTRTPointProperlyInsideArea,
        esriTRTAreaContainOnePoint,
        esriTRTLineNoOverlap,
        esriTRTLineNoIntersection,
        esriTRTLineNoDangles,
        esriTRTLineNoPseudos,
        esriTRTLineCoveredByLineClass,
        esriTRTLineNoOverlapLine,
        esriTRTPointCoveredByLine,
        esriTRTPointCoveredByLineEndpoint,
        esriTRTPointDisjoint,
        esriTRTPointCoincidePoint,
        esriTRTAreaBoundaryCoveredByLine,
        esriTRTAreaBoundaryCoveredByAreaBoundary,
        esriTRTLineNoSelfOverlap,
        esriTRTLineNoSelfIntersect,
        esriTRTLineNoIntersectOrInteriorTouch,
        esriTRTLineEndpointCoveredByPoint,
        esriTRTAreaContainPoint,
        esriTRTLineNoMultipart,
        esriTRTLineNoIntersectLine,
        esriTRTLineNoIntersectOrInteriorTouchLine
    }
}
