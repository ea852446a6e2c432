/*
 * Presents the rows of a GeoDataFeatureClass as a collection of GeoDataFeature objects. The
 * constructor takes the feature class's Rows collection once, and every member then forwards to
 * it, so adds, removals, inserts and lookups act directly on the table's own rows. The typed
 * accessors cast each row with as, so a row that is not a GeoDataFeature comes back as null rather
 * than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace DordeZa.Data
{
    [XmlType("GeoDataFeatureCollection")]
    [Serializable]
    public class GeoDataFeatureCollection : ICollection, IEnumerable
    {
        private GeoDataFeatureClass m_pFeatureClass;
        /// <summary>
        /// This is the table's own DataRowCollection, read once in the constructor, so changes made
        /// through either the table or this wrapper are seen by both.
        /// </summary>
        private DataRowCollection m_pDataRowCollection;

        internal GeoDataFeatureCollection(GeoDataFeatureClass pFC)
        {
            this.m_pFeatureClass = pFC;
            this.m_pDataRowCollection = this.m_pFeatureClass.Rows;
        }

        public virtual int Count => this.m_pDataRowCollection.Count;

        public bool IsReadOnly => this.m_pDataRowCollection.IsReadOnly;

        public virtual bool IsSynchronized => this.m_pDataRowCollection.IsSynchronized;
        public virtual object SyncRoot => this.m_pDataRowCollection.SyncRoot;
        public virtual void CopyTo(Array ar, int index)
        {
            this.m_pDataRowCollection.CopyTo(ar, index);
        }

        /// <summary>
        /// Hides the inherited static Equals by name only and gives the same result: true for the
        /// same reference or two nulls, otherwise the first argument's Equals.
        /// </summary>
        public static new bool Equals(object pObjA, object pObjB)
        {
            return object.Equals(pObjA, pObjB);
        }

        /// <summary>
        /// A wrapper equals itself; otherwise equality is decided by the wrapped row collection, so
        /// a wrapper is not equal to another wrapper over the same rows.
        /// </summary>
        public override bool Equals(object obj)
        {
            return object.ReferenceEquals(this, obj) || this.m_pDataRowCollection.Equals(obj);
        }
        public virtual IEnumerator GetEnumerator()
        {
            return this.m_pDataRowCollection.GetEnumerator();
        }
        public GeoDataFeature this[int index] => this.m_pDataRowCollection[index] as GeoDataFeature;
        /// <summary>
        /// DataRowCollection.Add builds a new row in the table from the values in column order;
        /// that new row is returned, cast to GeoDataFeature.
        /// </summary>
        public virtual GeoDataFeature Add(object[] values)
        {
            return this.m_pDataRowCollection.Add(values) as GeoDataFeature;
        }

        public virtual void Add(GeoDataFeature pFeature)
        {
            this.m_pDataRowCollection.Add(pFeature);
        }

        public void Clear()
        {
            this.m_pDataRowCollection.Clear();
        }

        /// <summary>
        /// Contains and Find search by primary key, so the table needs one; the array forms take
        /// one value per key column, in key order.
        /// </summary>
        public bool Contains(object[] keys)
        {
            return this.m_pDataRowCollection.Contains(keys);
        }

        public bool Contains(object key)
        {
            return this.m_pDataRowCollection.Contains(key);
        }

        public GeoDataFeature Find(object[] pKeys)
        {
            return this.m_pDataRowCollection.Find(pKeys) as GeoDataFeature;
        }

        public GeoDataFeature Find(object pKey)
        {
            return this.m_pDataRowCollection.Find(pKey) as GeoDataFeature;
        }

        /// <summary>
        /// The feature goes in at position pos of the row order, shifting the rows after it.
        /// </summary>
        public void InsertAt(GeoDataFeature pFeature, int pos)
        {
            this.m_pDataRowCollection.InsertAt(pFeature, pos);
        }

        public void Remove(GeoDataFeature pFeature)
        {
            this.m_pDataRowCollection.Remove(pFeature);
        }

        public void RemoveAt(int index)
        {
            this.m_pDataRowCollection.RemoveAt(index);
        }

    }
}
