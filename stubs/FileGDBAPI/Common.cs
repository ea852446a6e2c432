// A small working stand-in for Esri's native File Geodatabase API, storing a geodatabase as a folder of XML files.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace FileGDBAPI
{
    public struct Envelope { public double XMin, YMin, XMax, YMax; }

    /// <summary>HRESULT codes returned by the API.</summary>
    internal static class Hr
    {
        public const int OK = 0, False = 1;
        public const int Fail = unchecked((int)0x80004005);              // E_FAIL
        public const int Pointer = unchecked((int)0x80004003);           // E_POINTER
        public const int InvalidArg = unchecked((int)0x80070057);        // E_INVALIDARG
        public const int PathNotFound = unchecked((int)0x80070003);      // -2147024893
        public const int GeodatabaseExists = unchecked((int)0x80041001);
        public const int DatasetNotFound = unchecked((int)0x80041002);
        public const int DatasetExists = unchecked((int)0x80041003);
        public const int FieldNotFound = unchecked((int)0x80041004);
        public const int FieldExists = unchecked((int)0x80041005);
        public const int FieldNotDeletable = unchecked((int)0x80041006);
        public const int IndexExists = unchecked((int)0x80041007);
        public const int DomainNotFound = unchecked((int)0x80041008);
        public const int DomainExists = unchecked((int)0x80041009);
        public const int BadWhereClause = unchecked((int)0x8004100A);
        public const int RowNotFound = unchecked((int)0x8004100B);
        public const int NoSubtypes = unchecked((int)0x8004100C);
        public const int BadXml = unchecked((int)0x8004100D);
        public const int TableClosed = unchecked((int)0x8004100E);
        public const int BadValue = unchecked((int)0x8004100F);
        public const int ParentNotFound = unchecked((int)0x80041010);

        internal static readonly Dictionary<int, string> Text = new Dictionary<int, string>
        {
            { OK, "The operation completed successfully." },
            { False, "No more rows (S_FALSE)." },
            { Fail, "Unspecified failure (E_FAIL)." },
            { Pointer, "Invalid pointer or released handle (E_POINTER)." },
            { InvalidArg, "One or more arguments are invalid (E_INVALIDARG)." },
            { PathNotFound, "The system cannot find the path specified, or it is not a geodatabase." },
            { GeodatabaseExists, "A geodatabase already exists at that path." },
            { DatasetNotFound, "The table or dataset was not found." },
            { DatasetExists, "A dataset with that name already exists." },
            { FieldNotFound, "The field was not found." },
            { FieldExists, "A field with that name already exists." },
            { FieldNotDeletable, "The OID and shape fields cannot be deleted." },
            { IndexExists, "An index with that name already exists." },
            { DomainNotFound, "The domain was not found." },
            { DomainExists, "A domain with that name already exists." },
            { BadWhereClause, "An invalid SQL statement (where clause) was used." },
            { RowNotFound, "No row with that OID exists." },
            { NoSubtypes, "Subtypes are not enabled on this table." },
            { BadXml, "The XML definition is invalid." },
            { TableClosed, "The table has been closed." },
            { BadValue, "The value cannot be converted to the field's type." },
            { ParentNotFound, "The parent feature dataset was not found." },
        };

        /// <summary>Maps an exception caught at the API boundary to an HRESULT.</summary>
        internal static int From(Exception e) =>
            e is XmlException ? BadXml :
            e is FormatException || e is InvalidCastException || e is OverflowException ? BadValue :
            e is DirectoryNotFoundException || e is FileNotFoundException ? PathNotFound : Fail;
    }

    public static class ErrorInfo
    {
        public static int GetErrorDescription(int hr, out string description)
        {
            if (Hr.Text.TryGetValue(hr, out description)) return Hr.OK;
            description = "Unknown error";
            return Hr.False;
        }
    }

    /// <summary>GCHandle plumbing for the unmanaged handle structs.</summary>
    internal static unsafe class Handle
    {
        public static T* New<T>(object state) where T : unmanaged
        {
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *(IntPtr*)p = GCHandle.ToIntPtr(GCHandle.Alloc(state));
            return p;
        }
        public static T Get<T>(IntPtr h) where T : class => h == IntPtr.Zero ? null : GCHandle.FromIntPtr(h).Target as T;
        public static void Free(ref IntPtr h)
        {
            if (h != IntPtr.Zero) GCHandle.FromIntPtr(h).Free();
            h = IntPtr.Zero;
        }
    }

    /// <summary>Reads and writes the XML files of one geodatabase folder.</summary>
    internal static class Store
    {
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        public const string Marker = "gdb.xml", DefExt = ".def.xml", RowsExt = ".rows.xml", DomainExt = ".domain.xml";

        // Order of a data element's children in the schema, used to place elements that get added.
        static readonly string[] Order = { "CatalogPath", "Name", "ChildrenExpanded", "DatasetType", "DSID", "Versioned",
            "CanVersion", "ConfigurationKeyword", "RequiredGeodatabaseClientVersion", "HasOID", "OIDFieldName", "Fields",
            "Indexes", "CLSID", "EXTCLSID", "RelationshipClassNames", "AliasName", "ModelName", "HasGlobalID",
            "GlobalIDFieldName", "RasterFieldName", "ExtensionProperties", "SubtypeFieldName", "DefaultSubtypeCode", "Subtypes" };

        public static string Dir(string path) => (path ?? "").Replace('\\', '/');
        /// <summary>
        /// A folder counts as a geodatabase only when it holds the gdb.xml marker that
        /// CreateGeodatabase writes here. A folder made by Esri's real API stores its tables in
        /// that library's own binary files and has no such marker, so this stub's OpenGeodatabase
        /// returns PathNotFound for it.
        /// </summary>
        public static bool IsGdb(string dir) => dir.Length > 0 && File.Exists(Path.Combine(dir, Marker));

        /// <summary>The file in dir whose name is name + ext, ignoring case; null if none.</summary>
        public static string Find(string dir, string name, string ext) =>
            Directory.GetFiles(dir, "*" + ext).FirstOrDefault(f =>
                string.Equals(Path.GetFileName(f), name + ext, StringComparison.OrdinalIgnoreCase));

        public static XDocument Load(string file) => XDocument.Parse(File.ReadAllText(file), LoadOptions.PreserveWhitespace);
        public static void Save(XDocument doc, string file) => File.WriteAllText(file, Text(doc));
        public static string Text(XDocument doc) =>
            (doc.Declaration != null ? doc.Declaration + Environment.NewLine : "") + doc.Root.ToString(SaveOptions.DisableFormatting);

        public static XElement El(XElement e, string local) => e?.Elements().FirstOrDefault(c => c.Name.LocalName == local);
        public static string Val(XElement e, string local) => El(e, local)?.Value;
        public static IEnumerable<XElement> Items(XElement root, string list, string array) =>
            El(El(root, list), array)?.Elements() ?? Enumerable.Empty<XElement>();
        public static IEnumerable<XElement> Fields(XElement root) => Items(root, "Fields", "FieldArray");
        /// <summary>The array element list/array (e.g. Fields/FieldArray), created with its xsi:types when absent.</summary>
        public static XElement Array(XElement root, string list, string array, string item)
        {
            XElement l = El(root, list) ?? Put(root, list, new XAttribute(Xsi + "type", "esri:" + list));
            XElement a = El(l, array);
            if (a == null) l.Add(a = new XElement(array, new XAttribute(Xsi + "type", "esri:ArrayOf" + item)));
            return a;
        }
        public static XElement Field(XElement root, string name) =>
            Fields(root).FirstOrDefault(f => Eq(Val(f, "Name"), name));
        public static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>Sets a child element of a data element, adding it at its schema position if absent.</summary>
        public static XElement Put(XElement root, string local, object content)
        {
            XElement e = El(root, local);
            if (e != null) { e.ReplaceNodes(content); return e; }
            e = new XElement(local, content);
            int i = System.Array.IndexOf(Order, local);
            XElement before = root.Elements().LastOrDefault(c => { int j = System.Array.IndexOf(Order, c.Name.LocalName); return j >= 0 && j < i; });
            if (before != null) before.AddAfterSelf(e); else root.AddFirst(e);
            return e;
        }

        /// <summary>Turns a standalone &lt;esri:Field|Index|Subtype&gt; document into an unqualified array item.</summary>
        public static XElement Item(string fragment, string local)
        {
            XElement src = XElement.Parse(fragment, LoadOptions.PreserveWhitespace);
            var e = new XElement(local);
            foreach (XAttribute a in src.Attributes())
                if (a.IsNamespaceDeclaration ? a.Name.Namespace != XNamespace.None : a.Name != Xsi + "type") e.Add(new XAttribute(a));
            if (e.Attribute(XNamespace.Xmlns + "xsi") == null) e.Add(new XAttribute(XNamespace.Xmlns + "xsi", Xsi.NamespaceName));
            e.Add(new XAttribute(Xsi + "type", "esri:" + local));
            e.Add(src.Nodes());
            return e;
        }

        public static Type ColumnType(string esriType)
        {
            switch (esriType)
            {
                case "esriFieldTypeSmallInteger": return typeof(short);
                case "esriFieldTypeOID":
                case "esriFieldTypeInteger": return typeof(int);
                case "esriFieldTypeSingle": return typeof(float);
                case "esriFieldTypeDouble": return typeof(double);
                case "esriFieldTypeDate": return typeof(DateTime);
                case "esriFieldTypeGUID":
                case "esriFieldTypeGlobalID": return typeof(Guid);
                case "esriFieldTypeBlob":
                case "esriFieldTypeGeometry":
                case "esriFieldTypeRaster": return typeof(byte[]);
                default: return typeof(string);
            }
        }

        public static DataColumn Column(XElement field) => new DataColumn(Val(field, "Name"), ColumnType(Val(field, "Type")));

        public static DataTable EmptyRows(XElement def)
        {
            var dt = new DataTable(Val(def, "Name"));
            foreach (XElement f in Fields(def)) dt.Columns.Add(Column(f));
            return dt;
        }

        public static DataTable LoadRows(string file)
        {
            var dt = new DataTable();
            dt.ReadXml(file);
            dt.CaseSensitive = true;
            return dt;
        }
        public static void SaveRows(DataTable dt, string file) => dt.WriteXml(file, XmlWriteMode.WriteSchema);

        /// <summary>Converts a value to a column type; throws FormatException/InvalidCastException when it cannot.</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(Guid)) return value is byte[] b ? new Guid(b) : new Guid(value.ToString());
            if (type == typeof(DateTime) && value is string s) return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(byte[])) return value is string s64 ? System.Convert.FromBase64String(s64) : throw new InvalidCastException();
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static string OidName(XElement def) =>
            Val(def, "OIDFieldName") ?? Val(Fields(def).FirstOrDefault(f => Val(f, "Type") == "esriFieldTypeOID"), "Name");

        public static string ShapeName(XElement def) =>
            Val(def, "ShapeFieldName") ?? Val(Fields(def).FirstOrDefault(f => Val(f, "Type") == "esriFieldTypeGeometry"), "Name");

        /// <summary>Bounding box of an Esri shape buffer; false for a null shape.</summary>
        public static bool Bounds(byte[] b, out Envelope e)
        {
            e = default(Envelope);
            if (b == null || b.Length < 20) return false;
            int type = BitConverter.ToInt32(b, 0);
            if (type == 0) return false;
            if (type == 1 || type == 11 || type == 21)
            {
                e.XMin = e.XMax = BitConverter.ToDouble(b, 4);
                e.YMin = e.YMax = BitConverter.ToDouble(b, 12);
                return true;
            }
            if (b.Length < 36) return false;
            e.XMin = BitConverter.ToDouble(b, 4); e.YMin = BitConverter.ToDouble(b, 12);
            e.XMax = BitConverter.ToDouble(b, 20); e.YMax = BitConverter.ToDouble(b, 28);
            return true;
        }
    }
}
