/*
 * A plain data holder for one field definition: a name, a Type and four flags.
 */
using System;

public class SpatialIndexField
{
	public string pName;
	public Type pType;
	public Boolean AllowDBNull;
	public Boolean AutoInc;
	public Boolean ReadOnly;
	public Boolean IsUnique;
}
