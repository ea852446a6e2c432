// A small working stand-in for Esri's native File Geodatabase API, storing a geodatabase as a folder of XML files.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FileGDBAPI
{
    internal sealed class TableState
    {
        public readonly string DefFile, RowsFile;
        public bool Closed;
        public TableState(string dir, string name)
        {
            DefFile = System.IO.Path.Combine(dir, name + Store.DefExt);
            RowsFile = System.IO.Path.Combine(dir, name + Store.RowsExt);
        }
    }

    public unsafe struct Table
    {
        internal IntPtr handle;

        TableState Open(out int hr)
        {
            TableState s = Handle.Get<TableState>(handle);
            hr = s == null ? Hr.Pointer : s.Closed ? Hr.TableClosed : Hr.OK;
            return s;
        }

        public int GetDefinition(out string tableDefinition)
        {
            tableDefinition = null;
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                tableDefinition = System.IO.File.ReadAllText(s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int AddField(string fieldDefinition)
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                XElement field = Store.Item(fieldDefinition, "Field");
                string name = Store.Val(field, "Name");
                if (string.IsNullOrEmpty(name)) return Hr.InvalidArg;
                if (Store.Field(doc.Root, name) != null) return Hr.FieldExists;
                Store.Array(doc.Root, "Fields", "FieldArray", "Field").Add(field);
                DataTable dt = Store.LoadRows(s.RowsFile);
                dt.Columns.Add(Store.Column(field));
                Store.SaveRows(dt, s.RowsFile);
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int AlterField(string fieldDefinition)
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                XElement field = Store.Item(fieldDefinition, "Field");
                XElement old = Store.Field(doc.Root, Store.Val(field, "Name"));
                if (old == null) return Hr.FieldNotFound;
                old.ReplaceWith(field);
                DataTable dt = Store.LoadRows(s.RowsFile);
                DataColumn oc = dt.Columns[Store.Val(old, "Name")];
                Type type = Store.ColumnType(Store.Val(field, "Type"));
                if (oc != null && oc.DataType != type)
                {   // the type changed: convert the column's values, null where they don't convert
                    var nc = new DataColumn(oc.ColumnName + "\u0001", type);
                    dt.Columns.Add(nc);
                    foreach (DataRow r in dt.Rows)
                        try { r[nc] = Store.Convert(r[oc], type); } catch (Exception) { r[nc] = DBNull.Value; }
                    int ordinal = oc.Ordinal;
                    dt.Columns.Remove(oc);
                    nc.ColumnName = Store.Val(field, "Name");
                    nc.SetOrdinal(ordinal);
                    Store.SaveRows(dt, s.RowsFile);
                }
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int DeleteField(string fieldName)
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                XElement field = Store.Field(doc.Root, fieldName);
                if (field == null) return Hr.FieldNotFound;
                string type = Store.Val(field, "Type");
                if (type == "esriFieldTypeOID" || type == "esriFieldTypeGeometry" ||
                    Store.Eq(fieldName, Store.OidName(doc.Root)) || Store.Eq(fieldName, Store.ShapeName(doc.Root)))
                    return Hr.FieldNotDeletable;
                field.Remove();
                foreach (XElement index in Store.Items(doc.Root, "Indexes", "IndexArray").ToList())
                    if (Store.Items(index, "Fields", "FieldArray").Any(f => Store.Eq(Store.Val(f, "Name"), fieldName))) index.Remove();
                DataTable dt = Store.LoadRows(s.RowsFile);
                if (dt.Columns[fieldName] != null) dt.Columns.Remove(dt.Columns[fieldName]);
                Store.SaveRows(dt, s.RowsFile);
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int AddIndex(string indexDefinition)
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                XElement index = Store.Item(indexDefinition, "Index");
                string name = Store.Val(index, "Name");
                if (Store.Items(doc.Root, "Indexes", "IndexArray").Any(i => Store.Eq(Store.Val(i, "Name"), name))) return Hr.IndexExists;
                if (Store.Items(index, "Fields", "FieldArray").Any(f => Store.Field(doc.Root, Store.Val(f, "Name")) == null)) return Hr.FieldNotFound;
                Store.Array(doc.Root, "Indexes", "IndexArray", "Index").Add(index);
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int EnableSubtypes(string subtypeFieldName, string subtypeDefinition)
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                XElement field = Store.Field(doc.Root, subtypeFieldName);
                if (field == null) return Hr.FieldNotFound;
                XElement subtype = Store.Item(subtypeDefinition, "Subtype");
                string code = Store.Val(subtype, "SubtypeCode");
                Store.Put(doc.Root, "SubtypeFieldName", Store.Val(field, "Name"));
                if (code != null) Store.Put(doc.Root, "DefaultSubtypeCode", code);
                XElement list = Store.El(doc.Root, "Subtypes") ?? Store.Put(doc.Root, "Subtypes", new XAttribute(Store.Xsi + "type", "esri:ArrayOfSubtype"));
                list.Elements().Where(e => Store.Val(e, "SubtypeCode") == code).Remove();
                list.Add(subtype);
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int DisableSubtypes()
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                doc.Root.Elements().Where(e => e.Name.LocalName == "SubtypeFieldName" || e.Name.LocalName == "Subtypes"
                    || e.Name.LocalName == "DefaultSubtypeCode").Remove();
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int SetDefaultSubtypeCode(int defaultCode)
        {
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XDocument doc = Store.Load(s.DefFile);
                if (string.IsNullOrEmpty(Store.Val(doc.Root, "SubtypeFieldName"))) return Hr.NoSubtypes;
                Store.Put(doc.Root, "DefaultSubtypeCode", defaultCode.ToString(CultureInfo.InvariantCulture));
                Store.Save(doc, s.DefFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        /// <summary>
        /// The recycling flag is ignored in this stub, and each EnumRows.Next call allocates a new
        /// Row. In the real API, a recycling search reuses one row object across Next calls.
        /// </summary>
        public int Search(string subFields, string whereClause, Envelope envelope, bool recycling, out EnumRows* rows) =>
            Query(subFields, whereClause, envelope, out rows);

        public int Search(string subFields, string whereClause, bool recycling, out EnumRows* rows) =>
            Query(subFields, whereClause, null, out rows);

        int Query(string subFields, string whereClause, Envelope? envelope, out EnumRows* rows)
        {
            rows = null;
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XElement def = Store.Load(s.DefFile).Root;
                DataTable dt = Store.LoadRows(s.RowsFile);
                string oid = Store.OidName(def), shape = Store.ShapeName(def);
                DataColumn oc = oid == null ? null : dt.Columns[oid], sc = shape == null ? null : dt.Columns[shape];
                var cols = new List<DataColumn>();
                if (string.IsNullOrWhiteSpace(subFields) || subFields.Trim() == "*") cols.AddRange(dt.Columns.Cast<DataColumn>());
                else
                    foreach (string part in subFields.Split(','))
                    {
                        DataColumn c = dt.Columns[part.Trim()];
                        if (c == null) return Hr.FieldNotFound;
                        if (!cols.Contains(c)) cols.Add(c);
                    }
                if (oc != null && !cols.Contains(oc)) cols.Insert(0, oc);
                DataRow[] found;
                // The where clause is evaluated by DataTable.Select, which uses DataColumn
                // expression syntax, not the file geodatabase's SQL dialect. Some clauses valid in
                // one may therefore be rejected by the other, and a rejected clause returns
                // BadWhereClause here. Matching rows are sorted by ascending OID.
                try { found = dt.Select(whereClause ?? "", oc == null ? "" : "[" + oc.ColumnName + "] ASC"); }
                catch (Exception) { return Hr.BadWhereClause; }
                var snapshot = new DataTable(dt.TableName);
                foreach (DataColumn c in cols) snapshot.Columns.Add(c.ColumnName, c.DataType);
                foreach (DataRow r in found)
                {
                    if (envelope.HasValue)
                    {
                        Envelope e = envelope.Value;
                        if (sc == null || !Store.Bounds(r[sc] as byte[], out Envelope b) ||
                            b.XMin > e.XMax || b.XMax < e.XMin || b.YMin > e.YMax || b.YMax < e.YMin) continue;
                    }
                    snapshot.Rows.Add(cols.Select(c => r[c]).ToArray());
                }
                rows = Handle.New<EnumRows>(new EnumState { Rows = snapshot, Oid = oid, Shape = shape });
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int GetRowCount(out int rowCount)
        {
            rowCount = 0;
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                rowCount = Store.LoadRows(s.RowsFile).Rows.Count;
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int CreateRowObject(out Row* row)
        {
            row = null;
            try
            {
                TableState s = Open(out int hr);
                if (hr != Hr.OK) return hr;
                XElement def = Store.Load(s.DefFile).Root;
                DataTable dt = Store.EmptyRows(def);
                DataRow r = dt.NewRow();
                foreach (XElement f in Store.Fields(def))
                {
                    XElement dv = Store.El(f, "DefaultValue");
                    if (dv != null && (string)dv.Attribute(Store.Xsi + "nil") != "true")
                        try { r[Store.Val(f, "Name")] = Store.Convert(dv.Value, dt.Columns[Store.Val(f, "Name")].DataType); } catch (Exception) { }
                }
                dt.Rows.Add(r);
                row = Handle.New<Row>(new RowState { Data = r, Oid = Store.OidName(def), Shape = Store.ShapeName(def) });
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int Insert(Row* row)
        {
            try
            {
                TableState s = Open(out int hr);
                RowState rs = row == null ? null : Handle.Get<RowState>(row->handle);
                if (hr != Hr.OK) return hr;
                if (rs == null) return Hr.Pointer;
                XElement def = Store.Load(s.DefFile).Root;
                DataTable dt = Store.LoadRows(s.RowsFile);
                DataRow nr = dt.NewRow();
                Copy(rs.Data, nr, null);
                string oid = Store.OidName(def);
                if (oid != null && dt.Columns[oid] != null)
                {
                    int next = 1;
                    foreach (DataRow r in dt.Rows) if (r[oid] is int v && v >= next) next = v + 1;
                    nr[oid] = next;
                    if (rs.Data.Table.Columns[oid] != null) rs.Data[oid] = next;
                }
                string gid = Store.Val(def, "HasGlobalID") == "true" ? Store.Val(def, "GlobalIDFieldName") : null;
                gid = gid ?? Store.Val(Store.Fields(def).FirstOrDefault(f => Store.Val(f, "Type") == "esriFieldTypeGlobalID"), "Name");
                if (gid != null && dt.Columns[gid] != null)
                {
                    Guid g = Guid.NewGuid();
                    nr[gid] = g;
                    if (rs.Data.Table.Columns[gid] != null) rs.Data[gid] = g;
                }
                dt.Rows.Add(nr);
                Store.SaveRows(dt, s.RowsFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        public int Update(Row* row) => Write(row, false);
        public int Delete(Row* row) => Write(row, true);

        int Write(Row* row, bool delete)
        {
            try
            {
                TableState s = Open(out int hr);
                RowState rs = row == null ? null : Handle.Get<RowState>(row->handle);
                if (hr != Hr.OK) return hr;
                if (rs == null) return Hr.Pointer;
                DataTable dt = Store.LoadRows(s.RowsFile);
                DataColumn oc = rs.Oid == null ? null : dt.Columns[rs.Oid];
                object id = oc == null || rs.Data.Table.Columns[rs.Oid] == null ? null : rs.Data[rs.Oid];
                DataRow target = id is int ? dt.Rows.Cast<DataRow>().FirstOrDefault(r => id.Equals(r[oc])) : null;
                if (target == null) return Hr.RowNotFound;
                if (delete) dt.Rows.Remove(target);
                else Copy(rs.Data, target, oc.ColumnName);
                Store.SaveRows(dt, s.RowsFile);
                return Hr.OK;
            }
            catch (Exception e) { return Hr.From(e); }
        }

        static void Copy(DataRow from, DataRow to, string skip)
        {
            foreach (DataColumn c in from.Table.Columns)
            {
                DataColumn t = to.Table.Columns[c.ColumnName];
                if (t != null && !Store.Eq(c.ColumnName, skip)) to[t] = Store.Convert(from[c], t.DataType);
            }
        }

        public void Destroy() => Handle.Free(ref handle);
    }
}
