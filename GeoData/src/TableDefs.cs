/// <summary>
/// Holds a spatial index table's column names as static, reassignable strings: FeatureID, MinGX,
/// MinGY, MaxGX and MaxGY.
/// </summary>
public class TableDefs
{
	public static string c_Spatial_Index_Fn_FeatureID = "FeatureID";
	public static string c_Spatial_Index_Fn_MinGX = "MinGX";
	public static string c_Spatial_Index_Fn_MinGY = "MinGY";
	public static string c_Spatial_Index_Fn_MaxGX = "MaxGX";
	public static string c_Spatial_Index_Fn_MaxGY = "MaxGY";
}
