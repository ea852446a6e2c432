/// <summary>
/// Holds a query's inputs: spatial operator and relation, where clause, fields, spatial reference.
/// </summary>
public class Filter
{
    public DordeZa.Data.GeoDataTypes.ISpatialOperator QueryGeometry;
    public string WhereClause;
    public string ShapeField;
    public string SubFields;
    public DordeZa.Data.SpatialRelType SpatialRel;
    public Proxies.SpatialReference SR;

}
