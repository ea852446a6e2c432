using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DordeZa.Data.GeoDataTypes
{
    //To solve nullable problem with geodatabases, we will use strings as primitives.
    //Nullable primitives should be good for purely bound ado.net applications, but not very
    //Flexable for data that will be pulled from file geodatabase.
    //

    //Summary
    //  Represents a geodatabase string.
    //
    //Syntax
    //  public struct GeoDataString : IComparable
    //

    public struct GeoDataString : IComparable, IXmlSerializable
    {
        /// <summary>
        /// The string may be null: in a default instance, or when built or converted from a null
        /// string. The indexer, Length, CompareTo, Equals(object), GetHashCode, ToString and the
        /// ordering operators then throw NullReferenceException. ==, != and the static Equals do
        /// not throw.
        /// </summary>
        string m_gdbString;

        //
        //Summary
        //  Initialize a new instance of the GeoDataString structure.
        //
        //Parameters
        //  data  The string to initialize with.
        //
        public GeoDataString(string data)
        {
            // The string is stored as given. Null is accepted and not replaced.
            m_gdbString = data;
        }


        //
        //Summary
        //  Gets an individual char that represents an instance of a string.
        //
        //Return Value  A char that represents an instance of the GeoDataString.
        //
        //Indexer
        //  int Index
        //
        //Parameters
        //  index  The character position to seek into the string.
        //
        public char this[int index]
        {
            get
            {
                // Valid indexes run from 0 to Length - 1. Any other index throws
                // IndexOutOfRangeException.
                return m_gdbString[index];
            }
        }

        //
        //Summary
        //  Retrieves the number of characters in an instance of GeoDataString.
        //
        //Return Value  The number of characters as type Int.
        //
        public int Length
        {
            get
            {
                return m_gdbString.Length;
            }
        }

        //
        //Summary
        //  Gets the value of a string.
        //
        //Return Value  The string value.
        //
        public string Value
        {
            get
            {
                // Returns the wrapped string unchanged, null included.
                return m_gdbString;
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
        //  Converts a string XML value into an instance of a string.
        //
        //Syntax
        //  Public Sub ReadXml(ByVal reader As XmlReader)
        //
        public void ReadXml(XmlReader reader)
        {
            string strName = null;

            // Move from the GeoDataString element to the element with the value.
            reader.Read();

            //See if there is gdb data stored within the a gdb xml element.
            strName = reader.LocalName;
            // The comparison ignores case. Only one more node is skipped, so the value element
            // must be the first or second node after the outer start tag.
            if (string.Compare(strName, "Value", true) != 0)
            {
                reader.Read();
            }

            // The text of the value element is stored as read, with its whitespace kept. The
            // outer end tag is read too, so the caller goes on with the next node.
            m_gdbString = reader.ReadElementString();
            reader.ReadEndElement();
        }

        //
        //Summary
        //  Converts an instance of GeoDataString into its XML representation.
        //
        //Syntax
        //  Public Sub WriteXml(ByVal writer As XmlWriter)
        //
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Value");
            // Writing null puts no text in the element, and ReadXml reads that back as a non-null
            // string. A null value therefore does not survive a round trip.
            writer.WriteString(m_gdbString);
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
        //      ArgumentException   The object to compare is not a GeoDataString.
        //
        public int CompareTo(object obj)
        {
            if (obj is GeoDataString)
            {
                // The string is unwrapped so that string.CompareTo accepts it, and a plain string
                // works as well. A null argument gives a positive result, and any other type
                // throws ArgumentException. The comparison is culture-sensitive, unlike ==.
                obj = ((GeoDataString)obj).m_gdbString;
            }
            return (m_gdbString.CompareTo(obj));
        }

        //
        //Summary
        //  Concatenates two strings and returns a single new instance.
        //
        //Syntax
        //  public static GeoDataString Concat(
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        //Return value  The concatenation of the two strings.
        //
        //Parameters
        //  x The first specified object
        //  y The second specified object
        //
        public static GeoDataString Concat(GeoDataString x, GeoDataString y)
        {
            // Defers to +, so null is handled the same way.
            return x + y;
        }

        //
        //Summary
        //  Returns a value that represents whether two instances of a string have the same content.
        //
        //Parameters
        //  x  The first string to compare.
        //  y  The second string to compare.
        //
        //Return Value
        //  Returns a Boolean that determines if two instances of a string have the specified value. Returns false if either x or y is null.
        //
        //Syntax
        //  public static bool Equals(
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        public static bool Equals(GeoDataString x, GeoDataString y)
        {
            // string.Equals is ordinal and accepts nulls. Two null values are equal, and null
            // against any text is not.
            return (string.Equals(x.m_gdbString, y.m_gdbString));
        }

        //
        //Summary
        //  Determines whether this instance of a GeoDataString object is the same string as another object.
        //
        //Parameters
        //  value  The other GeoDataString object to compare against this instance.
        //
        //Return Value
        //  Returns Boolean value indicating whether the key passed to it as a parameter  
        //  matches the value of this GeoDataString instance.
        //
        //Syntax
        //  public override bool Equals(
        //      object value
        //  )
        //
        public override bool Equals(object value)
        {
            if (value is GeoDataString)
            {
                value = ((GeoDataString)value).m_gdbString;
            }
            // The comparison is ordinal, and a plain string with the same text also counts as
            // equal. Throws when this instance holds null.
            return (m_gdbString.Equals(value));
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
            // Uses the string's hash of its text, which is consistent with the ordinal Equals and
            // ==.
            return m_gdbString.GetHashCode();
        }

        //
        //Summary
        //  Gets a copy of the underlying value.
        //
        //Return Value
        //  A string that represents an instance of the GeoDataString.
        //
        //Syntax
        //  public override string ToString()
        //
        public override string ToString()
        {
            // Throws when the value is null, whereas the explicit string conversion returns null.
            return m_gdbString.ToString();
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
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        public static bool GreaterThan(GeoDataString x, GeoDataString y)
        {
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
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        public static bool GreaterThanOrEqual(GeoDataString x, GeoDataString y)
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
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        public static bool LessThan(GeoDataString x, GeoDataString y)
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
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        public static bool LessThanOrEqual(GeoDataString x, GeoDataString y)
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
        //  public static bool NotEquals(
        //      GeoDataString x,
        //      GeoDataString y
        //  )
        //
        public static bool NotEquals(GeoDataString x, GeoDataString y)
        {
            return (x != y);
        }

        //
        //Summary
        //  Concatenates the first string with the second string and returns a new GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns new GeoDataString as a concatentation of the first string with the second string.
        //
        public static GeoDataString operator +(GeoDataString x, GeoDataString y)
        {
            // String concatenation treats a null side as having no characters, so null + "ab"
            // gives "ab" and the result is never null.
            return new GeoDataString(x.m_gdbString + y.m_gdbString);
        }

        //
        //Summary
        //  Returns a Boolean value that provides an operator that compares two instances of a GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns Boolean - True if the instances are equivalent; otherwise, false.
        //
        public static bool operator ==(GeoDataString x, GeoDataString y)
        {
            // Ordinal and accepts nulls, so two null values are equal. This agrees with the static
            // Equals.
            return (x.m_gdbString == y.m_gdbString);
        }

        //
        //Summary
        //  Returns a Boolean value that provides an operator that compares two instances of a GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns Boolean - True if the instances are not equivalent; otherwise, false.
        //
        public static bool operator !=(GeoDataString x, GeoDataString y)
        {
            return (x.m_gdbString != y.m_gdbString);
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of a 
        //  GeoDataString is greater than another instance of a GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns bool - True if x is greater than y; otherwise, false.
        //
        public static bool operator >(GeoDataString x, GeoDataString y)
        {
            object objY = y.m_gdbString;

            // Ordering uses string.CompareTo, which is culture-sensitive with the current culture,
            // while == is ordinal. Under an English culture "a" < "B" holds here, although 'a'
            // (97) comes after 'B' (66) by code. For strings the culture treats as equal, both <=
            // and >= hold while == is false. A null y is smaller than any text, and a null x
            // throws.
            if (x.m_gdbString.CompareTo(objY) > 0)
            {
                return true;
            }
            else { return false; }
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of 
        //  a GeoDataString is greater than or equal to another instance of a GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns bool - True if x is greater than or equal to y; otherwise, false.
        //
        public static bool operator >=(GeoDataString x, GeoDataString y)
        {
            object objY = y.m_gdbString;

            // Uses the same culture-sensitive comparison and null rules as >.
            if (x.m_gdbString.CompareTo(objY) >= 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of a 
        //  GeoDataString is less than another instance of a GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns bool - True if x is less than y; otherwise, false.
        //
        public static bool operator <(GeoDataString x, GeoDataString y)
        {
            object objY = y.m_gdbString;

            // Uses the same culture-sensitive comparison and null rules as >.
            if (x.m_gdbString.CompareTo(objY) < 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Provides an operator that compares whether an instance of a GeoDataString 
        //  is less than or equal to another instance of a GeoDataString.
        //
        //Parameters
        //  x  The first specified object
        //  y  The second specified object
        //
        //Return Value
        //  Returns bool - True if x is less than or equal to y; otherwise, false.
        //
        public static bool operator <=(GeoDataString x, GeoDataString y)
        {
            object objY = y.m_gdbString;

            // Uses the same culture-sensitive comparison and null rules as >.
            if (x.m_gdbString.CompareTo(objY) <= 0)
            {
                return true;
            }

            else { return false; }
        }

        //
        //Summary
        //  Provides an explicit conversion operator to convert a GeoDataString into
        //  a string.
        //
        //Parameters
        //  s  The GeoDataString to convert.
        //
        //Return Value
        //  Returns a string
        //
        public static explicit operator string(GeoDataString s)
        {
            // Returns the wrapped value as it is, so a null inside gives null.
            return s.m_gdbString;
        }

        //
        //Summary
        //  Provides an implicit conversion operator to convert a string into
        //  a GeoDataString.
        //
        //Parameters
        //  s  The string to convert.
        //
        //Return Value
        //  Returns a GeoDataString
        //
        public static implicit operator GeoDataString(string s)
        {
            // This conversion is implicit, so any string converts without a cast, null included. A
            // null string gives an instance that wraps null rather than failing.
            return (new GeoDataString(s));
        }
    }
}
