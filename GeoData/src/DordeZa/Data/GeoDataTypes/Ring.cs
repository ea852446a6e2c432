/*
 * Holds a closed run of points in a PointCollection, tagged with an MPRingType, and serializes to
 * XML as a Ring element. Equality and the hash depend on the point collection alone. Clone copies
 * the points one by one through Add.
 */
using System;
using System.Xml.Serialization;

namespace DordeZa.Data.GeoDataTypes
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "Ring")]
    public sealed class Ring: ICloneable
    {
        private PointCollection m_pCollection;
        private MPRingType m_ringType;

        public Ring()
        {
            this.m_pCollection = new PointCollection();
            // New rings start as MPRingType.MPRing until RingType is set.
            this.m_ringType = MPRingType.MPRing;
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

        public MPRingType RingType
        {
            get { return this.m_ringType; }
            set { this.m_ringType = value; }
        }

        public static bool Equals(object objA, object objB)
        {
            return objA.Equals(objB);
        }

        /// <summary>
        /// Only the points are compared; RingType plays no part in equality or in the hash.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Ring pRing = null;
            bool retVal;
            PointCollection pOtherPoints = null;
            pRing = obj as Ring;
            if (pRing == null)
                retVal = false;
            else
            {
                pOtherPoints = pRing.Points;
                retVal = this.m_pCollection.Equals(pOtherPoints);
            }
            return retVal;
        }

        public override int GetHashCode()
        {
            return this.m_pCollection.GetHashCode();
        }

        /// <summary>
        /// The clone takes this ring's points in order but keeps the constructor's MPRing type, not
        /// this ring's RingType.
        /// </summary>
        public object Clone()
        {
            int i;
            Ring ring = new Ring();
            for (i = 0; i < this.m_pCollection.Count; i++)
            {
                Point pt = this.m_pCollection[i];
                ring.Add(pt);
            }
            return ring;
        }

    }
}
