using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DordeZa.Data.GeoDataTypes
{
    //Summary
    //  Represents a geodatabase binary value (blob), a variable-length array of bytes.
    //
    //Syntax
    //  public struct GeoDataBinary : IComparable
    //

    public struct GeoDataBinary : IComparable, IXmlSerializable
    {
        /// <summary>
        /// The array may be null: in a default instance, or when built from a null array.
        /// GetHashCode and ToString then throw NullReferenceException.
        /// The array is kept as given, not copied.
        /// </summary>
        byte[] m_gdbBinary;

        //
        //Summary
        //  Initialize a new instance of the GeoDataBinary structure.
        //
        //Parameters
        //  data  The bytes to initialize with.
        //
        public GeoDataBinary(byte[] data)
        {
            m_gdbBinary = data;
        }

        //
        //Summary
        //  Gets the value of the binary, the wrapped array itself, null included.
        //
        public byte[] Value
        {
            get
            {
                return m_gdbBinary;
            }
        }

        //
        //Summary
        //  Returns Null.
        //
        public XmlSchema GetSchema()
        {
            return null;
        }

        //
        //Summary
        //  Converts a base64 XML value into an instance of a binary.
        //
        public void ReadXml(XmlReader reader)
        {
            string strName = null;

            // Move from the GeoDataBinary element to the element with the value, as in
            // GeoDataString.
            reader.Read();

            strName = reader.LocalName;
            if (string.Compare(strName, "Value", true) != 0)
            {
                reader.Read();
            }

            m_gdbBinary = Convert.FromBase64String(reader.ReadElementString());
            // The outer end tag is read too, so the caller goes on with the next node.
            reader.ReadEndElement();
        }

        //
        //Summary
        //  Converts an instance of GeoDataBinary into its XML representation, the bytes in base64.
        //
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Value");
            // A null array writes an empty element, which reads back as an empty array.
            if (m_gdbBinary != null)
            {
                writer.WriteBase64(m_gdbBinary, 0, m_gdbBinary.Length);
            }
            writer.WriteEndElement();
        }

        //
        //Summary
        //  Compares this instance with a specified object.
        //
        //Exceptions
        //  ArgumentException   The object to compare is not a GeoDataBinary.
        //
        public int CompareTo(object obj)
        {
            if (!(obj is GeoDataBinary))
            {
                throw new ArgumentException("Object is not a GeoDataBinary.", "obj");
            }
            return (Compare(m_gdbBinary, ((GeoDataBinary)obj).m_gdbBinary));
        }

        //
        //Summary
        //  Determines whether the object is a GeoDataBinary with the same bytes.
        //
        public override bool Equals(object value)
        {
            if (value is GeoDataBinary)
            {
                return (this == (GeoDataBinary)value);
            }
            return false;
        }

        //
        //Summary
        //  Returns a hash code of the bytes, consistent with Equals and ==.
        //
        public override int GetHashCode()
        {
            int hash = 17;
            for (int i = 0; i < m_gdbBinary.Length; i++)
            {
                hash = hash * 31 + m_gdbBinary[i];
            }
            return hash;
        }

        //
        //Summary
        //  Returns the bytes as hexadecimal pairs separated by hyphens, for example "01-AF".
        //
        public override string ToString()
        {
            return BitConverter.ToString(m_gdbBinary);
        }

        //
        //Summary
        //  Compares two binaries byte by byte. Two null values are equal.
        //
        public static bool operator ==(GeoDataBinary x, GeoDataBinary y)
        {
            return (Compare(x.m_gdbBinary, y.m_gdbBinary) == 0);
        }

        public static bool operator !=(GeoDataBinary x, GeoDataBinary y)
        {
            return !(x == y);
        }

        //
        //Summary
        //  Ordering compares the first differing byte; when one array is a prefix of the other,
        //  the shorter one is smaller. Null is smaller than any array.
        //
        private static int Compare(byte[] x, byte[] y)
        {
            int i;
            if (x == null || y == null)
            {
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            }
            for (i = 0; i < x.Length && i < y.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return x[i].CompareTo(y[i]);
                }
            }
            return x.Length.CompareTo(y.Length);
        }
    }
}
