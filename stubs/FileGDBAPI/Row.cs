// A small working stand-in for Esri's native File Geodatabase API, storing a geodatabase as a folder of XML files.
using System;
using System.Data;

namespace FileGDBAPI
{
    internal sealed class RowState
    {
        public DataRow Data;
        public string Oid, Shape;
    }

    internal sealed class EnumState
    {
        public DataTable Rows;
        public int Position;
        public string Oid, Shape;
    }

    public unsafe struct Row
    {
        internal IntPtr handle;

        DataColumn Column(string field, out RowState s, out int hr)
        {
            s = Handle.Get<RowState>(handle);
            DataColumn c = s == null || field == null ? null : s.Data.Table.Columns[field];
            hr = s == null ? Hr.Pointer : c == null ? Hr.FieldNotFound : Hr.OK;
            return c;
        }

        public int GetOID(out int oid)
        {
            oid = -1;
            DataColumn c = Column(Handle.Get<RowState>(handle)?.Oid, out RowState s, out int hr);
            if (hr == Hr.OK && s.Data[c] is int v) oid = v;
            return hr;
        }

        public int GetValue(string field, out object value)
        {
            DataColumn c = Column(field, out RowState s, out int hr);
            value = hr != Hr.OK || s.Data.IsNull(c) ? null : s.Data[c];
            return hr;
        }

        public int SetValue(string field, object value)
        {
            DataColumn c = Column(field, out RowState s, out int hr);
            if (hr != Hr.OK) return hr;
            try { s.Data[c] = Store.Convert(value, c.DataType); return Hr.OK; }
            catch (Exception e) { return e is ArgumentException ? Hr.BadValue : Hr.From(e); }
        }

        public int SetNull(string field) => SetValue(field, null);

        public int GetGeometry(out byte[] shapeBuffer)
        {
            DataColumn c = Column(Handle.Get<RowState>(handle)?.Shape, out RowState s, out int hr);
            shapeBuffer = hr != Hr.OK || s.Data.IsNull(c) ? null : (byte[])s.Data[c];
            return hr;
        }

        public int SetGeometry(byte[] shapeBuffer) => SetValue(Handle.Get<RowState>(handle)?.Shape, shapeBuffer);

        public void Destroy() => Handle.Free(ref handle);
    }

    public unsafe struct EnumRows
    {
        internal IntPtr handle;

        public int Next(out Row* row)
        {
            row = null;
            EnumState s = Handle.Get<EnumState>(handle);
            if (s == null) return Hr.Pointer;
            if (s.Rows == null || s.Position >= s.Rows.Rows.Count) return Hr.False;
            row = Handle.New<Row>(new RowState { Data = s.Rows.Rows[s.Position++], Oid = s.Oid, Shape = s.Shape });
            return Hr.OK;
        }

        public int Close()
        {
            EnumState s = Handle.Get<EnumState>(handle);
            if (s == null) return Hr.Pointer;
            s.Rows = null;
            return Hr.OK;
        }

        public void Destroy() => Handle.Free(ref handle);
    }
}
