/*
 * Parses comma-separated numbers in XML attribute values into Unity vector and quaternion types.
 * Every parse uses the invariant culture, so "." is the decimal separator whatever the device
 * locale.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class XmlAttributeExtensions
{
	public static Quaternion AsQuaternion(this XmlAttribute attribute)
	{
		// Parts are read in x,y,z,w order: "0,0,0,1" gives the identity rotation. Fewer than four
		// parts throws IndexOutOfRangeException, and extra parts are ignored; the vector methods
		// follow the same rule for their counts.
		string[] values = attribute.Value.Split(',');
		return new Quaternion()
		{
			x = float.Parse(values[0], CultureInfo.InvariantCulture),
			y = float.Parse(values[1], CultureInfo.InvariantCulture),
			z = float.Parse(values[2], CultureInfo.InvariantCulture),
			w = float.Parse(values[3], CultureInfo.InvariantCulture)
		};
	}

	public static Vector3 AsVector3(this XmlAttribute attribute)
	{
		string[] values = attribute.Value.Split(',');
		return new Vector3()
		{
			x = float.Parse(values[0], CultureInfo.InvariantCulture),
			y = float.Parse(values[1], CultureInfo.InvariantCulture),
			z = float.Parse(values[2], CultureInfo.InvariantCulture)
		};
	}

	public static Vector2 AsVector2(this XmlAttribute attribute)
	{
		string[] values = attribute.Value.Split(',');
		return new Vector2()
		{
			x = float.Parse(values[0], CultureInfo.InvariantCulture),
			y = float.Parse(values[1], CultureInfo.InvariantCulture)
		};
	}

	/// <summary>
	/// Only AsFloat accepts a missing attribute, returning 0; the other methods read
	/// attribute.Value directly.
	/// </summary>
	public static float AsFloat(this XmlAttribute attribute)
	{
		if (attribute == null)

			return 0;
		return float.Parse(attribute.Value, CultureInfo.InvariantCulture);
	}
}
