/*
 * Serializable value pair of a spatial reference and a grid size.
 */
using System;

[Serializable()]
public struct ClassInfo 
{
   public Proxies.SpatialReference m_SR;
   public double m_gridSize;
}
