/*
 * Attaches a display name and an optional second name to enum members; the Name extension finds
 * the member's field by its ToString text and reads that attribute back.
 */
using System;
using System.Reflection;

public class EnumName : Attribute
{
	public EnumName(string value, string valuecn = "")
	{
		Value = value;
		ValueCN = valuecn;
	}

	public string Value { get; private set; }
	public string ValueCN { get; private set; }
}

public static class StringEnum
{
	public static string Name(this Enum value, bool cn = false)
	{
		string output = null;
		Type type = value.GetType();

		FieldInfo fi = type.GetField(value.ToString());
	
		EnumName[] attrs = fi.GetCustomAttributes(typeof(EnumName), false) as EnumName[];
		// If the member has no EnumName attribute, the result stays null.
		if (attrs.Length > 0)
		{
			output = cn ? StrUtil.GetText(attrs[0].ValueCN) : attrs[0].Value;
		}
		
		return output;
	}
}
