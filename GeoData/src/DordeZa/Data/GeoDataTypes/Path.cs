/*
 * Holds one ordered run of points in a PointCollection and serializes it to XML as a
 * PointCollection element. Equality and the hash are taken from the point collection alone, and
 * Clone builds a new Path whose collection is filled point by point through Add.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace DordeZa.Data.GeoDataTypes
{
    [XmlRoot(ElementName = "Path")]
    [Serializable]
    public sealed class Path : ICloneable
    {
        private PointCollection m_pCollection;
        public Path()
        {
            this.m_pCollection = new PointCollection();
        }

        public void Add(Point pt)
        {
            this.m_pCollection.AddPoint(pt);
        }

        [XmlElement("PointCollection")]
        public PointCollection Points
        {
            get
            {
                return this.m_pCollection;
            }
            set
            {
                this.m_pCollection = value;
            }
        }

        public static bool Equals(object objA, object objB)
        {
            // Calls the first argument's instance Equals, so objA must be non-null.
            return objA.Equals(objB);
        }

        public sealed override bool Equals(object obj)
        {
            Path pPath = null;
            bool retVal;
            PointCollection pOtherPoints = null;
            pPath = obj as Path;
            if (pPath == null)
                retVal = false;
            else
            {
                pOtherPoints = pPath.Points;
                retVal = this.m_pCollection.Equals(pOtherPoints);
            }
            return retVal;
        }

        public override int GetHashCode()
        {
            // Hashes the same collection that Equals compares, so the two stay in step as long as
            // PointCollection keeps them consistent.
            return this.m_pCollection.GetHashCode();
        }

        public object Clone()
        {
            int i;
            Path clone = new Path();
            // Each point is handed to Add in order, so the clone has its own PointCollection with
            // the same sequence.
            for (i = 0; i < this.m_pCollection.Count; i++)
            {
                Point pt = this.m_pCollection[i];
                clone.Add(pt);
            }
            return clone;
        }

    }
}
