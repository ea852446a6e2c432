using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Proxies;

namespace DordeZa.Data.FileGDBClient
{
    /// <summary>
    /// Turns the XML definitions the File Geodatabase API hands out into the Proxies classes and
    /// back.
    /// </summary>
    internal static class GdbInterop
    {
        internal const string EsriNamespace = "http://www.esri.com/schemas/ArcGIS/10.0";

        internal static unsafe DETable GetDETable(FileGDBAPI.Table* pTable)
        {
            string definition;
            FileGDBGlue.Check(pTable->GetDefinition(out definition));
            return (DETable)FromXml(definition, typeof(DETable), "DataElement");
        }

        internal static DETable GetDETable(string tableName, esriDatasetType dsType, IGeodatabase gdb)
        {
            string datasetType = dsType == esriDatasetType.esriDTFeatureClass ? "Feature Class" : "Table";
            return (DETable)gdb.GetDatasetDefinition(tableName, datasetType);
        }

        /// <summary>
        /// The field of that name, matched without regard to case; null when there is none.
        /// </summary>
        internal static Field GetField(DETable pDETable, string fieldName)
        {
            foreach (Field field in pDETable.Fields.FieldArray)
            {
                if (string.Compare(field.Name, fieldName, true) == 0)
                {
                    return field;
                }
            }
            return null;
        }

        internal static string ToXml(object value, Type type, string rootName)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("esri", EsriNamespace);
            namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            namespaces.Add("xs", "http://www.w3.org/2001/XMLSchema");
            StringWriter writer = new StringWriter();
            GetSerializer(type, rootName).Serialize(writer, value, namespaces);
            return writer.ToString();
        }

        internal static object FromXml(string xml, Type type, string rootName)
        {
            return GetSerializer(type, rootName).Deserialize(new StringReader(xml));
        }

        private static readonly Dictionary<string, XmlSerializer> m_serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// One serializer for each type and root: a serializer built with an XmlRootAttribute
        /// generates a new assembly every time, so they are kept.
        /// </summary>
        private static XmlSerializer GetSerializer(Type type, string rootName)
        {
            string key = type.FullName + "/" + rootName;
            lock (m_serializers)
            {
                XmlSerializer serializer;
                if (!m_serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, new XmlRootAttribute(rootName) { Namespace = EsriNamespace });
                    m_serializers.Add(key, serializer);
                }
                return serializer;
            }
        }
    }
}
