/*
 * Field attribute holding an optional enum name string.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute
{
	public string enumName;
	
	public EnumFlagAttribute() { }
	
	public EnumFlagAttribute(string name)
	{
		enumName = name;
	}
}
