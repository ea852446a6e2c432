using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
 

namespace DordeZa.Data.GeoDataTypes
{
    [Serializable]
    // Point Collection is an object designed to hold many points.
    [XmlRootAttribute("PointCollection")]
    public class PointCollection : IDisposable
    {
        /// <summary>
        /// point objects
        /// </summary>
        private List<Point> m_points;

        /// <summary>
        /// Constructor for the PointCollection class
        /// </summary>
        public PointCollection()
        {		
            // Creating the list here keeps m_points non-null for every member, including when a
            // deserializer fills Points through its getter.
            m_points = new System.Collections.Generic.List<Point>();
        }

        /// <summary>
        /// Release of resources on disposal
        /// </summary>
        private void ReleaseResources()
        {
        }

        #region Operators
        /// <summary>
        /// Equals operator for the outside world
        /// </summary>
        /// <param name="object">Object to test for equivalency</param>
        /// <returns>if equivalent</returns>
        public override bool Equals(Object @object)
        {
            PointCollection pts = @object as PointCollection;

            if (pts == null)
                return false;

            // Two collections are equal when they hold equal points in the same order.
            return m_points.SequenceEqual(pts.m_points);
        }

        /// <summary>
        /// Hash code built from the points, so equal collections share it
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (Point pt in m_points)
                hashCode = hashCode * 31 + pt.GetHashCode();
            return hashCode;
        }
        #endregion

        /// <summary>
        /// Add Point
        /// </summary>
        /// <param name="pt">Point to add</param>
        public void AddPoint(Point pt)
        {
            // Duplicates are kept and appended at the end.
            m_points.Add(pt);
        }

        /// <summary>
        /// Clear contents
        /// </summary>
        public void Clear()
        {
            m_points.Clear();
        }

        /// <summary>
        /// Check if Contains item
        /// </summary>
        /// <param name="pt">Item to Check</param>
        /// <returns>true if item</returns>
        public bool Contains(Point pt)
        {
            return m_points.Contains(pt);
        }

        /// <summary>
        /// Get enumerator
        /// </summary>
        /// <returns>Enumerator for class</returns>
        public IEnumerator GetEnumerator()
        {
            // Adding or removing points during enumeration makes the next MoveNext throw
            // InvalidOperationException.
            return m_points.GetEnumerator();
        }

        /// <summary>
        /// Get the index of a point
        /// </summary>
        /// <param name="pt">point to check</param>
        /// <returns>index location of point</returns>
        public int IndexOf(Point pt)
        {
            // Matches by Point equality and returns the first match, or -1 when absent.
            return m_points.IndexOf(pt);
        }

        /// <summary>
        /// Remove a point
        /// </summary>
        /// <param name="pt">point to remove</param>
        public void Remove(Point pt)
        {
            // Removes only the first equal point; does nothing if none matches.
            m_points.Remove(pt);
        }

        #region Properties
        #region Members
        /// <summary>
        /// Count of current points
        /// </summary>
        public int Count
        {
            get 
            {
                return m_points.Count;
            }
        }

        /// <summary>
        /// Points
        /// </summary>
        public List<Point> Points
        {
            get
            {
                // This hands out the internal list itself, so changes made through it change this
                // collection.
                return m_points;
            }
        }
        #endregion

        #region Operators

        /// <summary>
        /// Index operator
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Element in class at that index</returns>
        public Point this[int index]
        {
            get
            {
                // Index must be in 0..Count-1, else ArgumentOutOfRangeException.
                return m_points[index];
            }
            set 
            { 
                m_points[index] = value; 
            }
        }
        #endregion
        #endregion


        #region Disposal

        // Tidy up resources
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When false, other managed objects must not be touched.
            if (disposing)
            {
                ReleaseResources();
            }
        }

        /// <summary>
        /// Dispose interface for class
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
