/// <summary>
/// Global values of the geometry library: the origin of the spatial index grid.
/// </summary>
internal static class SpatialIndexGrid
{
	/// <summary>
	/// X of the grid origin. Shapes carry geographic coordinates (longitude, latitude), so the
	/// origin is the south-west corner of that range and every grid coordinate is non-negative.
	/// </summary>
	internal static double OriginX = -180.0;
	/// <summary>
	/// Y of the grid origin.
	/// </summary>
	internal static double OriginY = -90.0;
}
