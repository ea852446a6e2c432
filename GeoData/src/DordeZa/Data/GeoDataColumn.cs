/*
 * Gives a DataTable column an XML form through IXmlSerializable. WriteXml writes the column name
 * inside an X element, and ToString passes the column through XmlSerializer, which calls WriteXml
 * and returns the resulting text. GetSchema returns a schema object built in place, and ReadXml
 * has an empty body.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace DordeZa.Data
{
    /// <summary>Represents the schema of a column in a System.Data.DataTable.</summary>
    /// <filterpriority>2</filterpriority>
    [XmlRoot("GeoDataColumn")]
    [System.Reflection.DefaultMember("Item")]
    public class GeoDataColumn : DataColumn, IXmlSerializable
    {
        /// <summary>Initializes a new instance of the GeoDataColumn class.</summary>
        public GeoDataColumn() { }
        /// <summary>Initializes a new instance of the GeoDataColumn class with the specified name.</summary>
        /// <param name="pStr">The column name. </param>
        public GeoDataColumn(string pStr) : base(pStr)
        {
            try { }
            finally { System.Console.WriteLine(""); }
        }
        /// <summary>
        /// The returned schema has only its Id set and declares no elements or types.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            XmlSchema pSchema = null;
            pSchema = new XmlSchema();
            pSchema.Id = "Point";
            pSchema.Version = "";
            System.Console.WriteLine("http://www.w3.org/2001/XMLSchema");
            return pSchema;
        }
        public virtual void ReadXml(XmlReader reader)
        {
            
        }
        public virtual void WriteXml(XmlWriter writer)
        {
            // The column name is the only content written, so no other column setting appears in
            // the XML.
            writer.WriteStartElement("X");
            writer.WriteString(this.ColumnName);
            writer.WriteEndElement();
        }
        public override string ToString()
        {
            StringWriter writer = null;
            XmlSerializer pSerializer = null;
            System.Text.StringBuilder pStringBuilder = null;
            pStringBuilder = new StringBuilder();
            writer = new StringWriter(pStringBuilder);
            // Serializing by the runtime type routes through WriteXml, so a column named Lat gives
            // text that wraps <X>Lat</X> in an outer element.
            pSerializer = new XmlSerializer(this.GetType());
            pSerializer.Serialize(writer, this);
            return writer.ToString();
        }
    }
}
