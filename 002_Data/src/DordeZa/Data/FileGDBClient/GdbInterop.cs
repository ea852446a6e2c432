using System;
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
            Module1.Check(pTable->GetDefinition(out definition));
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
            new XmlSerializer(type, new XmlRootAttribute(rootName) { Namespace = EsriNamespace }).Serialize(writer, value, namespaces);
            return writer.ToString();
        }

        internal static object FromXml(string xml, Type type, string rootName)
        {
            XmlSerializer serializer = new XmlSerializer(type, new XmlRootAttribute(rootName) { Namespace = EsriNamespace });
            return serializer.Deserialize(new StringReader(xml));
        }
    }
}
