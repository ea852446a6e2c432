using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DordeZa.Data.GeoDataTypes
{
    //
    //Summary
    //  Represents a 128-bit GUID.
    //
    //Syntax
    //  public struct GeoDataGuid : IComparable
    //

    public partial struct GeoDataGuid : IComparable, IXmlSerializable
    {
        /// <summary>
        /// The only state of the struct. Equality, hashing, ordering, text and byte forms all come
        /// from this one Guid, so they always agree with each other.
        /// </summary>
        private Guid m_guid;

        //
        //Summary
        //  Initializes a new instance of the GeoDataGuid structure from its text form.
        //
        //Parameters
        //  s  The string to parse; null or malformed text throws as Guid(string) does.
        //
        public GeoDataGuid(string s)
        {
            m_guid = new Guid(s);
        }

        //
        //Summary
        //  Initializes a new instance of the GeoDataGuid structure from 16 bytes in the
        //  ToByteArray layout.
        //
        //Parameters
        //  value  The bytes; any other length throws ArgumentException.
        //
        public GeoDataGuid(byte[] value)
        {
            m_guid = new Guid(value);
        }

        //
        //Summary
        //  Initializes a new instance of the GeoDataGuid structure.
        //
        //Parameters
        //  g  The Guid to wrap.
        //
        public GeoDataGuid(Guid g)
        {
            m_guid = g;
        }

        //
        //Summary
        //  Provides the underlying GUID for instances of the GeoDataGuid structure.
        //
        //Return Value  Guid - The underlying GUID.
        //
        //Syntax
        //  public System.Guid Value { get; }
        //

        public Guid Value
        {
            get
            {
                return m_guid;
            }
        }

        //
        //Summary
        //  Returns Null.
        //
        //Syntax
        //  public XmlSchema GetSchema
        //
        public XmlSchema GetSchema()
        {
            // IXmlSerializable expects null here. The XML layout is set by ReadXml and WriteXml
            // alone.
            return null;
        }


        //
        //Summary
        //  Converts a Binary XML value into an instance of a GUID.
        //
        //Syntax
        //  Public Sub ReadXml(ByVal reader As XmlReader)
        //
        public void ReadXml(XmlReader reader)
        {
            string strName = null;

            // Move from the Binary element to the element with the value.
            reader.Read();

            //See if there is gdb data stored within the a gdb xml element.
            strName = reader.LocalName;
            // The comparison ignores case, so "value" or "VALUE" also count as the value element.
            // Only one more node is skipped, so the value element must be the first or second node
            // after the outer start tag, for example a whitespace node and then the element.
            if (string.Compare(strName, "Value", true) != 0)
            {
                reader.Read();
            }

            // ReadElementString needs the reader on a start element that holds text only, and
            // leaves it just past that element's end tag. The text goes through the string
            // constructor, so reading accepts exactly what that constructor accepts.
            GeoDataGuid pdata = new GeoDataGuid(reader.ReadElementString());
            m_guid = pdata.m_guid;
            // The outer end tag is read too, so the caller goes on with the next node.
            reader.ReadEndElement();
        }

        //
        //Summary
        //  Converts an instance of GUID into its XML representation.
        //
        //Syntax
        //  Public Sub WriteXml(ByVal writer As XmlWriter)
        //
        public void WriteXml(XmlWriter writer)
        {
            // Only the inner Value element is written. The serializer writes the outer element
            // itself, which is why ReadXml begins by stepping past it.
            writer.WriteStartElement("Value");
            // Guid.ToString gives the 36-character hyphenated form in lowercase hex, which ReadXml
            // parses back into the same value.
            writer.WriteString(m_guid.ToString());
            writer.WriteEndElement();
        }


        //
        //Summary
        //  Compares this instance with a specified object.
        //
        //Syntax
        //  public int CompareTo(
        //      object obj
        //  )
        //
        //Parameters
        //  obj  The object to compare.
        //
        //Return Value
        //  Returns the result of the comparison.
        //      Value Type Condition
        //      Negative The object to compare is less than this instance.
        //      Zero This instance is equal to the object.
        //      Positive The object to compare is greater than this instance.
        //
        //Exceptions
        //  Exception            
        //      Type        Condition
        //      ArgumentException   The object to compare is not a GeoDataGuid.
        //
        public int CompareTo(object obj)
        {
            if (obj is GeoDataGuid)
            {
                // The Guid is unwrapped so that Guid.CompareTo accepts it, and a plain Guid works
                // as well. A null argument gives a positive result, and any other type makes
                // Guid.CompareTo throw ArgumentException.
                obj = ((GeoDataGuid)obj).m_guid;
            }
            return (m_guid.CompareTo(obj));
        }

        //
        //Summary
        //  Returns a value that represents whether two instances of GUID are equal.
        //
        //Parameter
        //  x  The first GUID to compare.
        //  y  The second GUID to compare.
        //
        //Return Value
        //  Returns true if the GUIDs are equal; otherwise, false.
        //
        //Syntax
        //  public static bool Equals(
        //      GeoDataGuid x,
        //      GeoDataGuid y
        //  )
        //
        public static bool Equals(GeoDataGuid x, GeoDataGuid y)
        {

            object pObject = y.m_guid;
            // y is boxed to reach CompareTo(object). Zero means the same 128 bits, which matches
            // == and GetHashCode.
            return (x.m_guid.CompareTo(pObject) == 0);

        }

        //
        //Summary
        //  Returns the result of the equality comparison.
        //
        //Parameters
        //  x  The GUID to compare.
        //
        //Return Value  True if the two instances are equal; otherwise, false.
        //
        //Syntax
        //  public bool Equals(
        //      GeoDataGuid x
        //  )
        //
        public bool Equals(GeoDataGuid x)
        {
            // Overload resolution picks the static (GeoDataGuid, GeoDataGuid) overload here rather
            // than object.Equals(object, object). Changing a parameter type would silently switch
            // to the other one.
            return (Equals(this, x));
        }

        //
        //Summary
        //  Returns the underlying hash code.
        //
        //Return Value:
        //  Returns an integer that specifies the hash code.
        //
        //Syntax
        //  public override int GetHashCode()
        //
        public override int GetHashCode()
        {
            // Values that == and Equals treat as equal always get the same hash.
            return m_guid.GetHashCode();
        }

        //
        //Summary
        //  Returns the value that indicates x is greater than y.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns boolean indicating true if x is greater than y, false otherwise.
        //
        //Syntax
        //  public static bool GreaterThan(
        //      GeoDataGuid x,
        //      GeoDataGuid y
        //  )
        //
        public static bool GreaterThan(GeoDataGuid x, GeoDataGuid y)
        {
            // Gives the same result as the > operator. The named comparison methods below likewise
            // defer to their operators.
            return (x > y);
        }

        //
        //Summary
        //  Returns the boolean value indicating that x is greater or equal to y.
        //
        //Return Value
        //  Returns Boolean indicating x is greater than or equal to y, false otherwise.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Syntax
        //  public static bool GreaterThanOrEqual(
        //      GeoDataGuid x,
        //      GeoDataGuid y
        //  )
        //
        public static bool GreaterThanOrEqual(GeoDataGuid x, GeoDataGuid y)
        {
            return (x >= y);
        }

        //
        //Summary
        //  Returns the Boolean value that indicates x is less than y.
        //
        //Return Value
        //  Returns Boolean indicating true if x is less than y, false otherwise.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Syntax
        //  public static bool LessThan(
        //      GeoDataGuid x,
        //      GeoDataGuid y
        //  )
        //
        public static bool LessThan(GeoDataGuid x, GeoDataGuid y)
        {
            return (x < y);
        }

        //
        //Summary
        //  Returns the Boolean value that indicates x is less or equal to y.
        //
        //Return Value
        //  Returns Boolean indicating true if x is less than or equal to y, false otherwise.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Syntax
        //  public static bool LessThanOrEqual(
        //      GeoDataGuid x,
        //      GeoDataGuid y
        //  )
        //
        public static bool LessThanOrEqual(GeoDataGuid x, GeoDataGuid y)
        {
            return (x <= y);
        }

        //
        //Summary
        //  Returns Boolean value indicating x is not equal to y.
        //
        //Return Value
        //  Returns Boolean indicating true if x is not equal to y, false otherwise.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Syntax
        //  public static bool NotEqual(
        //      GeoDataGuid x,
        //      GeoDataGuid y
        //  )
        //
        public static bool NotEqual(GeoDataGuid x, GeoDataGuid y)
        {
            return (x != y);
        }

        //
        //Summary
        //  Converts the specified string representation of a GUID to its GUID equivalent.
        //
        //Return Value
        //  Returns GeoDataGuid - The GUID that represents the specified string.
        //
        //Parameters
        //  s  The string to convert.
        //
        //Syntax
        //  public static GeoDataGuid Parse(
        //          string s
        //  )
        //
        public static GeoDataGuid Parse(string s)
        {
            // Behaves exactly like the string constructor, including on null or malformed text.
            return (new GeoDataGuid(s));
        }

        //
        //Summary
        //  Provides an operator that compares two instances of GUID.
        //
        //Return Values 
        //  Returns bool - True if the instances are equivalent; otherwise, false.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        public static bool operator ==(GeoDataGuid x, GeoDataGuid y)
        {
            // Compares the Guids directly and gives the same answer as the static Equals.
            return (x.m_guid == y.m_guid);
        }

        //
        //Summary
        //  Provides an operator that compares two instances of GUID.
        //
        //Return Values 
        //  Returns bool - True if the instances are not equivalent; otherwise, false.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        public static bool operator !=(GeoDataGuid x, GeoDataGuid y)
        {
            return (x.m_guid != y.m_guid);
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of a 
        //  GUID is greater than another instance of a GUID.
        //
        //Return Values 
        //  Returns bool - True if x is greater than y; otherwise, false.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        public static bool operator >(GeoDataGuid x, GeoDataGuid y)
        {
            object pObject = y.m_guid;

            // Ordering follows Guid.CompareTo, which compares the Guid's fields in turn. That is
            // not the array order of the ToByteArray bytes, so sorting by bytes gives a different
            // order.
            if (x.m_guid.CompareTo(pObject) > 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of 
        //  a GUID is greater than or equal to another instance of a GUID.
        //
        //Return Values 
        //  Returns bool - True if x is greater than or equal to y; otherwise, false.
        //
        //Parameters
        //  x  The first specified Object
        //  y  The second specified Object
        //
        public static bool operator >=(GeoDataGuid x, GeoDataGuid y)
        {
            object pObject = y.m_guid;

            // Uses the same field-by-field ordering as >, so >= holds exactly when > or == holds.
            if (x.m_guid.CompareTo(pObject) >= 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of a 
        //  GUID is less than another instance of a GUID.
        //
        //Return Values 
        //  Returns bool - True if x is less than y; otherwise, false.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        public static bool operator <(GeoDataGuid x, GeoDataGuid y)
        {
            object pObject = y.m_guid;

            if (x.m_guid.CompareTo(pObject) < 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of a GUID 
        //  is less than or equal to another instance of a GUID.
        //
        //Return Values 
        //  Returns bool - True if x is less than or equal to y; otherwise, false.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        public static bool operator <=(GeoDataGuid x, GeoDataGuid y)
        {
            object pObject = y.m_guid;

            if (x.m_guid.CompareTo(pObject) <= 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Returns the byte array representation of the GUID.
        //
        //Return Value  An array of bytes representing the GUID
        //
        //Syntax
        //  public byte[] ToByteArray()
        //
        public byte[] ToByteArray()
        {
            // Guid.ToByteArray returns 16 bytes with the first three groups little-endian, so the
            // bytes do not run in the same order as the text form.
            return m_guid.ToByteArray();
        }

        //
        //Summary
        //  Returns the byte array representation of the GUID.
        //
        //Return Value  Returns a GeoDataBinary object representing the byte array representation of the GUID
        //
        //Syntax
        //  public GeoDataBinary ToGeoDataBinary()
        //
        public GeoDataBinary ToGeoDataBinary()
        {
            // The bytes are carried in the ToByteArray layout described above, not in text order.
            return (new GeoDataBinary(m_guid.ToByteArray()));
        }

        //
        //Summary
        //  Returns a string representing the GUID.
        //
        //Return Value  Returns a GeoDataString object representing the guid as a string
        //
        //Syntax
        //  public GeoDataString ToGeoDataString()
        //
        public GeoDataString ToGeoDataString()
        {
            return (new GeoDataString(m_guid.ToString()));
        }

        //
        //Summary
        //  Converts an instance of a GUID into its string equivalent.
        //
        //Return Value  Returns a string representing the GUID.
        //
        //Syntax
        //  public override string ToString()
        //
        public override string ToString()
        {
            return m_guid.ToString();
        }

        //
        //Summary
        //  Provides an implicit conversion operator to convert a GUID into a GEODataGUID.
        //
        //Return Value  Returns a GeoDataGuid object.
        //
        //Parameter
        //  x  The GUID to convert.
        //
        public static implicit operator GeoDataGuid(Guid x)
        {
            // Every Guid is a valid value, so this conversion is implicit. The string and
            // GeoDataBinary conversions are explicit, so text or bytes never become a GeoDataGuid
            // without a cast.
            return (new GeoDataGuid(x));
        }

        //
        //Summary
        //  Provides an explicit cast operator to convert a string into a GeoDataGuid.
        //
        //Return Value  Returns a GeoDataGuid object.
        //
        //Parameter
        //  pGuid  The GUID to convert.
        //
        public static explicit operator GeoDataGuid(string pGuid)
        {
            return (new GeoDataGuid(pGuid));
        }

        //
        //Summary
        //  Provides an explicit conversion operator to convert a GeoDataBinary
        //  into a GeoDataGuid.
        //
        //Return Value  Returns a GeoDataGuid
        //
        //Parameter
        //  x  The GeoDataBinary to convert.
        //
        public static explicit operator GeoDataGuid(GeoDataBinary x)
        {
            // The Value of the GeoDataBinary goes straight to a constructor. This is a cast, so it
            // is never applied without being written out.
            return (new GeoDataGuid(x.Value));
        }

        //
        //Summary
        //  Provides an explicit conversion operator to convert a GeoDataGuid
        //  into a GUID.
        //
        //Return Value  Returns a GUID.
        //
        //Parameter
        //  x  The GeoDataGuid to convert.
        //
        public static explicit operator Guid(GeoDataGuid x)
        {
            // Converts through the text form and back. Guid(string) reads the format that ToString
            // writes, so the result equals Value.
            return (new Guid(x.ToString()));
        }
    }
}
