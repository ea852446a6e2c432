// A small working stand-in for Esri's native File Geodatabase API, storing a geodatabase as a folder of XML files.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace FileGDBAPI
{
    public static unsafe class GeodatabaseManagement
    {
        public static int CreateGeodatabase(string path, out Geodatabase* geodatabase)
        {
            geodatabase = null;
            try
            {
                string dir = Store.Dir(path);
                if (dir.Length == 0) return Hr.InvalidArg;
                if (Store.IsGdb(dir)) return Hr.GeodatabaseExists;
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, Store.Marker), "<Geodatabase/>");
                geodatabase = Handle.New<Geodatabase>(new GdbState { Dir = dir });
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public static int OpenGeodatabase(string path, out Geodatabase* geodatabase)
        {
            geodatabase = null;
            try
            {
                string dir = Store.Dir(path);
                if (!Store.IsGdb(dir)) return Hr.PathNotFound;
                geodatabase = Handle.New<Geodatabase>(new GdbState { Dir = dir });
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public static int CloseGeodatabase(Geodatabase* geodatabase)
        {
            if (geodatabase == null) return Hr.Pointer;
            Handle.Free(ref geodatabase->handle);
            Marshal.FreeHGlobal((IntPtr)geodatabase);
            return Hr.OK;
        }

        public static int DeleteGeodatabase(string path)
        {
            try
            {
                string dir = Store.Dir(path);
                if (!Store.IsGdb(dir)) return Hr.PathNotFound;
                Directory.Delete(dir, true);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }
    }

    internal sealed class GdbState
    {
        public string Dir;

        /// <summary>The definition file of the dataset named by a catalog path ("\Transit\BusStops") or a name; null if none.</summary>
        public string FindDef(string path)
        {
            string p = (path ?? "").Trim(), name = p.Substring(p.LastIndexOf('\\') + 1);
            foreach (string f in Directory.GetFiles(Dir, "*" + Store.DefExt))
            {
                XElement root = Store.Load(f).Root;
                string catalogPath = Store.Val(root, "CatalogPath");
                if (Store.Eq(catalogPath, p) || Store.Eq(catalogPath, "\\" + p) || Store.Eq(Store.Val(root, "Name"), name)) return f;
            }
            return null;
        }

        public string DomainFile(string name) => name == null ? null : Store.Find(Dir, name, Store.DomainExt);
    }

    public unsafe struct Geodatabase
    {
        internal IntPtr handle;

        public int OpenTable(string path, out Table* table)
        {
            table = null;
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                string def = s.FindDef(path);
                if (def == null) return Hr.DatasetNotFound;
                var t = new TableState(s.Dir, Store.Val(Store.Load(def).Root, "Name"));
                if (!File.Exists(t.RowsFile)) return Hr.DatasetNotFound;
                table = Handle.New<Table>(t);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int CloseTable(Table* table)
        {
            TableState t = table == null ? null : Handle.Get<TableState>(table->handle);
            if (t == null) return Hr.Pointer;
            t.Closed = true;
            return Hr.OK;
        }

        public int CreateTable(string tableDefinition, string parent, out Table* table)
        {
            table = null;
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                XDocument doc = XDocument.Parse(tableDefinition, LoadOptions.PreserveWhitespace);
                string name = Store.Val(doc.Root, "Name");
                if (string.IsNullOrEmpty(name)) return Hr.InvalidArg;
                if (Store.Find(s.Dir, name, Store.DefExt) != null) return Hr.DatasetExists;
                string prefix = "";
                if (!string.IsNullOrEmpty(parent) && parent != "\\")
                {
                    string parentFile = s.FindDef(parent);
                    XElement p = parentFile == null ? null : Store.Load(parentFile).Root;
                    if (p == null || Store.Val(p, "DatasetType") != "esriDTFeatureDataset"
                        && !((string)p.Attribute(Store.Xsi + "type") ?? "").EndsWith("DEFeatureDataset")) return Hr.ParentNotFound;
                    prefix = Store.Val(p, "CatalogPath") ?? "\\" + Store.Val(p, "Name");
                }
                Store.Put(doc.Root, "CatalogPath", prefix + "\\" + name);
                var t = new TableState(s.Dir, name);
                Store.SaveRows(Store.EmptyRows(doc.Root), t.RowsFile);
                Store.Save(doc, t.DefFile);
                table = Handle.New<Table>(t);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int CreateFeatureDataset(string featureDatasetDefinition)
        {
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                XDocument doc = XDocument.Parse(featureDatasetDefinition, LoadOptions.PreserveWhitespace);
                string name = Store.Val(doc.Root, "Name");
                if (string.IsNullOrEmpty(name)) return Hr.InvalidArg;
                if (Store.Find(s.Dir, name, Store.DefExt) != null) return Hr.DatasetExists;
                Store.Put(doc.Root, "CatalogPath", "\\" + name);
                Store.Save(doc, Path.Combine(s.Dir, name + Store.DefExt));
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        /// <summary>The stored definition of a dataset; datasetType is not checked.</summary>
        public int GetDatasetDefinition(string path, string datasetType, out string definition)
        {
            definition = null;
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                string f = s.FindDef(path);
                if (f == null) return Hr.DatasetNotFound;
                definition = File.ReadAllText(f);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int CreateDomain(string domainDefinition) => PutDomain(domainDefinition, false);
        public int AlterDomain(string domainDefinition) => PutDomain(domainDefinition, true);

        int PutDomain(string definition, bool replace)
        {
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                string name = Store.Val(XElement.Parse(definition), "DomainName");
                if (string.IsNullOrEmpty(name)) return Hr.InvalidArg;
                string old = s.DomainFile(name);
                if (replace && old == null) return Hr.DomainNotFound;
                if (!replace && old != null) return Hr.DomainExists;
                if (old != null) File.Delete(old);
                File.WriteAllText(Path.Combine(s.Dir, name + Store.DomainExt), definition);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int DeleteDomain(string domainName)
        {
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                string f = s.DomainFile(domainName);
                if (f == null) return Hr.DomainNotFound;
                File.Delete(f);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int GetDomainDefinition(string domainName, out string domainDefinition)
        {
            domainDefinition = null;
            try
            {
                GdbState s = Handle.Get<GdbState>(handle);
                if (s == null) return Hr.Pointer;
                string f = s.DomainFile(domainName);
                if (f == null) return Hr.DomainNotFound;
                domainDefinition = File.ReadAllText(f);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }
    }
}
