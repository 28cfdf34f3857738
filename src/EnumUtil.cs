/*
 * Converts enum values to and from display strings. A member's DescriptionAttribute text is used
 * when it has one, and its plain name otherwise.
 */
using System.ComponentModel;
using System.Reflection;
using System;

public class EnumUtil
{

	public static string stringValueOf(Enum value)
	{
		FieldInfo fi = value.GetType().GetField(value.ToString());
		DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

		if (attributes.Length > 0)
		{
			return attributes[0].Description;
		}
		else
		{
			return value.ToString();
		}
	}
	/// <summary>
	/// Goes through the names from Enum.GetNames and returns the first member whose display string
	/// equals value. A member's own name therefore matches only when that member has no
	/// description, and an unmatched value throws ArgumentException.
	/// </summary>
	public static object enumValueOf(string value, Type enumType)
	{
		string[] names = Enum.GetNames(enumType);
		foreach (string name in names)
		{
			if (stringValueOf((Enum)Enum.Parse(enumType, name)).Equals(value)	)
			{
				return Enum.Parse(enumType, name);
			}
		}
		
		throw new System.ArgumentException("The string is not a description or value of the specified enum.");
	}
}
