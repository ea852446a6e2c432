/*
 * Keeps the parameters of a GeoData command in one ArrayList and exposes them through the
 * DbParameterCollection contract. The typed Add overloads build a GeoDataParameter from the given
 * values, append it and return it. The object-based members pass straight through to the list.
 * Name-based members (the string indexer, Contains, RemoveAt and the protected
 * GetParameter/SetParameter) all resolve the name through IndexOf(string), a linear
 * case-insensitive scan. So a name that is missing gives null, false or no change rather than an
 * exception.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace DordeZa.Data.GeoDataClient
{
	public sealed class GeoDataParameterCollection : DbParameterCollection
	{
        /// <summary>
        /// Backing store for every member; insertion order is the parameter order, and the list
        /// accepts duplicates and any object type.
        /// </summary>
        private ArrayList m_pParamCollection;

        #region Constructors

		public GeoDataParameterCollection()
		{
			m_pParamCollection = new ArrayList();
		}

        #endregion //Constructors

        #region Properties

		public override int Count
        {
            get
            {
                return m_pParamCollection.Count;
            }
        }

        /// <summary>
        /// These flags and SyncRoot report the wrapped ArrayList's own values, which for a plain
        /// new ArrayList are false for fixed size, read-only and synchronized.
        /// </summary>
        public override bool IsFixedSize
        {
            get
            {
                return m_pParamCollection.IsFixedSize;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return m_pParamCollection.IsReadOnly;
            }
        }

        public override bool IsSynchronized
        {
            get
            {
                return m_pParamCollection.IsSynchronized;
            }
        }

        public override object SyncRoot
        {
            get
            {
                return m_pParamCollection.SyncRoot;
            }
        }

        /// <summary>
        /// Items that are not a DbParameter come back as null through the as cast; the setter
        /// stores the value at that position with no check beyond the list's own range check.
        /// </summary>
        public DbParameter this[int index]
        {
            get
            {
                return m_pParamCollection[index] as DbParameter;
            }
            set
            {
                m_pParamCollection[index] = value;
            }
        }

        public DbParameter this[string pName]
        {
            get
            {
                int pIndex = IndexOf(pName);
                if (pIndex >= 0)
                    return m_pParamCollection[pIndex] as DbParameter;
                else
                    return null;
            }

            set
            {
                int pIndex = IndexOf(pName);

                if (pIndex >= 0)
                    m_pParamCollection[pIndex] = value;
            }
        }
		#endregion //Properties

        #region Methods

		/// <summary>
		/// Each typed overload builds the parameter, appends it at the end and returns the new
		/// object so the caller can set more properties on it.
		/// </summary>
		public GeoDataParameter Add(string pGeoParam, GeoDataType type, int size, string sourceColumn)
		{
			GeoDataParameter geoParam = null;

			geoParam = new GeoDataParameter(pGeoParam, type, size, sourceColumn);
			m_pParamCollection.Add(geoParam);

			return geoParam;
		}
		public GeoDataParameter Add(string pGeoParam, GeoDataType type, int size)
		{
			GeoDataParameter geoParam = null;

			geoParam = new GeoDataParameter(pGeoParam, type, size);
			m_pParamCollection.Add(geoParam);

			return geoParam;
		}
		public GeoDataParameter Add(string pGeoParam, GeoDataType type)
		{
			GeoDataParameter geoParam = null;

			geoParam = new GeoDataParameter(pGeoParam, type);
			m_pParamCollection.Add(geoParam);

			return geoParam;
		}

		public GeoDataParameter Add(string pGeoParam, object pObject)
		{
			GeoDataParameter geoParam = null;

			geoParam = new GeoDataParameter(pGeoParam, pObject);
			m_pParamCollection.Add(geoParam);

			return geoParam;
		}

		/// <summary>
		/// Appends the given instance itself and returns it; the same instance may be added more
		/// than once.
		/// </summary>
		public GeoDataParameter Add(GeoDataParameter pGeoParam)
		{
			m_pParamCollection.Add(pGeoParam);
			return pGeoParam;
		}

        /// <summary>
        /// Returns the index the list gave the item, which equals the Count before the call.
        /// </summary>
        public override int Add(object pObject)
        {
            return m_pParamCollection.Add(pObject);
        }

        public override void AddRange(Array values)
        {
            throw new Exception("Not impl");
        }

        public override void Clear()
        {
            m_pParamCollection.Clear();
        }

        /// <summary>
        /// True when IndexOf finds a name match, under the same case-insensitive rule.
        /// </summary>
        public override bool Contains(string pParamName)
        {
            int nIndex = IndexOf(pParamName);

            if (nIndex < 0)
                return false;
            else
                return true;
        }

        public override bool Contains(object pObject)
        {
            return m_pParamCollection.Contains(pObject);
        }

        public override void CopyTo(Array array, int index)
        {
            m_pParamCollection.CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return m_pParamCollection.GetEnumerator();
        }

        /// <summary>
        /// Walks the list from index 0 and returns the first position whose ParameterName equals
        /// pParamName ignoring case, or -1 when none matches or the list is empty. Every stored
        /// item is read as a GeoDataParameter, so name lookups expect the list to hold only that
        /// type.
        /// </summary>
        public override int IndexOf(string pParamName)
        {
            int pCount = m_pParamCollection.Count;
            int i;
            object pTest = null;
            GeoDataParameter pParam = null;
            string pItemName = null;
            

            for (i = 0; i < pCount; i++)
            {
                pTest = m_pParamCollection[i];
                pParam = pTest as GeoDataParameter;
                pItemName = pParam.ParameterName;
                // String.Compare with ignoreCase true applies the current culture's case rules.
                if (String.Compare(pItemName, pParamName, true) == 0)
                    return i;
            }
            

            return -1;
        }

        public override int IndexOf(object pObject)
        {
            return m_pParamCollection.IndexOf(pObject);
        }

        public override void Insert(int index, object value)
        {
            m_pParamCollection.Insert(index, value);
        }

        public override void Remove(object pValue)
        {
            m_pParamCollection.Remove(pValue);
        }

        /// <summary>
        /// Removes only the first parameter with that name; a missing name leaves the list as it
        /// is.
        /// </summary>
        public override void RemoveAt(string pParamName)
        {
            int index = IndexOf(pParamName);
            if (index >= 0)
                RemoveAt(index);
        }

        public override void RemoveAt(int index)
        {
            m_pParamCollection.RemoveAt(index);
        }

        /// <summary>
        /// These protected overrides are how DbParameterCollection's own indexers reach this class;
        /// they route to the typed indexers above.
        /// </summary>
        protected override DbParameter GetParameter(string parameterName)
        {
            return this[parameterName];
        }

        protected override DbParameter GetParameter(int index)
        {
            // An index at or past Count yields null instead of an exception; a negative index
            // still reaches the list.
            if (index >= this.Count)
                return null;
            else
                return this[index];
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            this[parameterName] = value;
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            this[index] = value;
        }
        #endregion //Methods
	}
}
