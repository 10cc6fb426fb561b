/*
 * Converts booleans, numbers, strings and Unity value types to and from XmlDocument attributes and
 * elements. Each Create method builds a detached node with the given name and text, which the
 * caller still has to append; each To method parses a node back, or returns a default when the
 * node is null. Compound values are comma-separated lists of invariant-culture numbers, so reading
 * splits on commas and parses each part with XmlConvert.ToSingle. Color elements use r, g, b and a
 * attributes instead.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text;
using System.Xml;

public static class XmlHelper {

	/// <summary>
	/// Bounds value to min..max; max is tested first, so when min exceeds max the result is max.
	/// </summary>
	private static float Clamp(float value, float min, float max) {

		if(value > max) {

			return max;

		} else if(value < min) {

			return min;

		}

		return value;

	}

	/// <summary>
	/// Maps a 0..1 channel to 0..255 by truncating: 0.5 gives 127, and anything above 1 gives 255.
	/// </summary>
	private static int ConvertToColorByte(float value) {

		return (int)((255f * (Clamp(value, 0f, 1f))));

	}

	/// <summary>
	/// Builds a new settings object on each get, so callers may change it freely: tab indentation,
	/// LF line endings, UTF-8, and a well-formed document with a single root.
	/// </summary>
	public static XmlWriterSettings DefaultWriteSettings {

		get {

			XmlWriterSettings settings = new XmlWriterSettings();

			settings.Indent = true;

			settings.IndentChars = "\t";

			settings.NewLineChars = "\n";

			settings.Encoding = Encoding.UTF8;

			settings.ConformanceLevel = ConformanceLevel.Document;

			return settings;

		}

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, bool value) {

		XmlAttribute p = doc.CreateAttribute(name);

		// The lower-case literals match the exact text the boolean readers below test for.
		p.Value = value ? "true" : "false";

		return p;

	}

	public static bool ElementToBoolean(XmlElement element) {

		return XmlHelper.ElementToBoolean(element, false);

	}

	public static bool ElementToBoolean(XmlElement element, bool defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		// Only the exact text true reads as true; True, 1 or true with surrounding spaces all read
		// as false.
		return element.InnerText == "true";

	}

	public static bool AttributeToBoolean(XmlAttribute attribute) {

		return XmlHelper.AttributeToBoolean(attribute, false);

	}

	public static bool AttributeToBoolean(XmlAttribute attribute, bool defaultValue) {

		if(attribute == null) {

			return defaultValue;

		}

		// As with elements, any value other than exactly true reads as false.
		return attribute.Value == "true";

	}

	public static XmlElement CreateElement(XmlDocument doc, string name, float value) {

		XmlElement e = doc.CreateElement(name);

		// The format always gives at least one decimal and allows up to nine: 2 becomes 2.0 and
		// 0.125 stays 0.125, and the invariant culture keeps the decimal point a dot.
		e.InnerText = value.ToString("0.0########", CultureInfo.InvariantCulture);

		return e;

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, float value) {

		XmlAttribute e = doc.CreateAttribute(name);

		// Attributes allow up to eight decimals, one fewer than the element form.
		e.Value = value.ToString("0.0#######", CultureInfo.InvariantCulture);

		return e;

	}

	public static float ElementToSingle(XmlElement element, float defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		// XmlConvert.ToSingle reads the invariant form written above and throws on malformed text;
		// it does not fall back to the default.
		return XmlConvert.ToSingle(element.InnerText);

	}

	public static float AttributeToSingle(XmlAttribute attribute, float defaultValue) {

		if(attribute == null) {

			return defaultValue;

		}

		return XmlConvert.ToSingle(attribute.Value);

	}

	public static XmlElement CreateElement(XmlDocument doc, string name, int value) {

		XmlElement node = doc.CreateElement(name);

		// Integers are written as plain digits, such as 42, which XmlConvert.ToInt32 reads back.
		node.InnerText = string.Format("{0}", value);

		return (node);

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, int value) {

		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = string.Format("{0}", value);

		return (node);

	}

	public static int ElementToInt(XmlElement element, int defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		// Text that is not an integer, such as 4.0, throws; it does not return the default.
		return XmlConvert.ToInt32(element.InnerText);

	}

	public static int AttributeToInt(XmlAttribute attribute, int defaultValue) {

		if(attribute == null) {

			return defaultValue;

		}

		return XmlConvert.ToInt32(attribute.Value);

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, string value) {

		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = value;

		return node;

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, double value) {

		XmlAttribute node = doc.CreateAttribute(name);

		// Doubles allow up to twelve decimals and use the invariant culture.
		node.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0###########}", value);

		return node;

	}

	// These functions are useful to write uncommon types to xml

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, uint value) {

		// This is plain decimal text; AttributeToInt can read it back only up to 2147483647, and
		// larger values make XmlConvert.ToInt32 throw.
		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = string.Format("{0}", value);

		return node;

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, short value) {

		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = string.Format("{0}", value);

		return node;

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, ushort value) {

		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = string.Format("{0}", value);

		return node;

	}

	/// <summary>
	/// This returns XmlNode rather than XmlElement, so callers that need element members must cast.
	/// </summary>
	public static XmlNode CreateElement(XmlDocument doc, string name, bool value){

		XmlNode e = doc.CreateElement(name);

		e.InnerText = value ? "true" : "false";

		return e;

	}

	/// <summary>
	/// The InnerText setter escapes markup characters, so value is stored as text and is not parsed
	/// as XML.
	/// </summary>
	public static XmlElement CreateElement(XmlDocument doc, string name, string value) {

		XmlElement e = doc.CreateElement(name);

		e.InnerText = value;

		return e;

	}

	public static XmlElement CreateElement(XmlDocument document, string name, Vector2 point) {

		XmlElement node = document.CreateElement(name);

		// A Vector2 is written as x,y with no space, the form that AttributeToVec2 and
		// ElementToVec2 split apart.
		node.InnerText = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########}", point.x, point.y);

		return (node);

	}

	public static XmlElement CreateElement(XmlDocument doc, string name, float x, float y) {

		XmlElement node = doc.CreateElement(name);

		// This overload separates the two numbers with a comma and a space, unlike the Vector2
		// form.
		node.InnerText = string.Format(CultureInfo.InvariantCulture, "{0:0.0########}, {1:0.0########}", x, y);

		return (node);

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, Vector2 point) {

		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########}", point.x, point.y);

		return node;

	}

	public static Vector2 AttributeToVec2(XmlAttribute attribute) {

		return XmlHelper.AttributeToVec2(attribute, Vector2.zero);

	}

	public static Vector2 AttributeToVec2(XmlAttribute attribute, Vector2 defaultValue) {

		if(attribute == null) {

			return defaultValue;

		}

		// The split needs at least two parts: fewer make the indexing throw, and any extra parts
		// are ignored.
		string[] values = attribute.Value.Split(',');

		return new Vector2(XmlConvert.ToSingle(values[0]), XmlConvert.ToSingle(values[1]));

	}

	public static Vector2 ElementToVec2(XmlElement element) {

		return XmlHelper.ElementToVec2(element, Vector2.zero);

	}

	public static Vector2 ElementToVec2(XmlElement element, Vector2 defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		string[] values = element.InnerText.Split(',');

		return new Vector2(XmlConvert.ToSingle(values[0]), XmlConvert.ToSingle(values[1]));

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, Vector3 point) {

		XmlAttribute node = doc.CreateAttribute(name);

		node.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########},{2:0.0########}", point.x, point.y, point.z);

		return node;

	}

	public static XmlElement CreateElement(XmlDocument doc, string name, Vector3 point) {

		XmlElement node = doc.CreateElement(name);

		node.InnerText = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########},{2:0.0########}", point.x, point.y, point.z);
		
		return (node);

	}

	public static Vector3 ElementToVec3(XmlElement element) {

		return XmlHelper.ElementToVec3(element, Vector3.zero);

	}

	public static Vector3 ElementToVec3(XmlElement element, Vector3 defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		// Three parts are read in x, y, z order; a two-part value throws.
		string[] values = element.InnerText.Split(',');

		return new Vector3(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2])
		);

	}

	public static Vector3 AttributeToVec3(XmlAttribute attribute) {

		return XmlHelper.AttributeToVec3(attribute, Vector3.zero);

	}

	public static Vector3 AttributeToVec3(XmlAttribute attribute, Vector3 defaultValue) {

		if(attribute == null) {

			return defaultValue;

		}

		string[] values = attribute.Value.Split(',');

		return new Vector3(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2])
		);

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, Quaternion quaternion) {

		XmlAttribute node = doc.CreateAttribute(name);

		// Components go in x, y, z, w order, matching the Quaternion constructor used when
		// reading.
		node.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########},{2:0.0########},{3:0.0########}", quaternion.x, quaternion.y, quaternion.z, quaternion.w);

		return node;

	}

	public static XmlElement CreateElement(XmlDocument doc, string name, Quaternion quaternion) {

		XmlElement node = doc.CreateElement(name);

		node.InnerText = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########},{2:0.0########},{3:0.0########}", quaternion.x, quaternion.y, quaternion.z, quaternion.w);
		
		return (node);

	}

	public static Quaternion ElementToQuat(XmlElement element) {

		// A missing element reads as the identity rotation.
		return XmlHelper.ElementToQuat(element, Quaternion.identity);

	}

	public static Quaternion ElementToQuat(XmlElement element, Quaternion defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		// No normalisation is applied, so the four parsed values become the quaternion exactly as
		// stored.
		string[] values = element.InnerText.Split(',');

		return new Quaternion(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2]),
			XmlConvert.ToSingle(values[3])
		);

	}

	public static Quaternion AttributeToQuat(XmlAttribute attr) {

		return XmlHelper.AttributeToQuat(attr, Quaternion.identity);

	}

	public static Quaternion AttributeToQuat(XmlAttribute attr, Quaternion defaultValue) {

		if(attr == null) {

			return defaultValue;

		}

		string[] values = attr.Value.Split(',');

		return new Quaternion(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2]),
			XmlConvert.ToSingle(values[3])
		);

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, Rect rectangle) {

		XmlAttribute node = doc.CreateAttribute(name);

		// A Rect is written as x, y, width, height, the same order the Rect constructor takes when
		// reading.
		node.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########},{2:0.0########},{3:0.0########}", rectangle.x, rectangle.y, rectangle.width, rectangle.height);

		return node;

	}

	public static XmlElement CreateElement(XmlDocument document, string name, Rect rectangle) {

		XmlElement node = document.CreateElement(name);

		node.InnerText = string.Format(CultureInfo.InvariantCulture, "{0:0.0########},{1:0.0########},{2:0.0########},{3:0.0########}", rectangle.x, rectangle.y, rectangle.width, rectangle.height);

		return node;

	}

	public static XmlNode CreateElement(XmlDocument doc, string name, float x, float y, float width, float height) {

		// Building the Rect first makes the output match the Rect overload exactly.
		return XmlHelper.CreateElement(doc, name, new Rect(x, y, width, height));

	}

	public static Rect ElementToRect(XmlElement element) {

		// new Rect() has zero position and size, so that is what a missing element gives.
		return XmlHelper.ElementToRect(element, new Rect());

	}

	public static Rect ElementToRect(XmlElement element, Rect defaultValue) {

		if(element == null) {

			return defaultValue;

		}

		// Four parts are required; width and height are taken as written, negative values
		// included.
		string[] values = element.InnerText.Split(',');

		return new Rect(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2]),
			XmlConvert.ToSingle(values[3])
		);

	}

	public static Rect AttributeToRect(XmlAttribute attribute) {

		return XmlHelper.AttributeToRect(attribute, new Rect());

	}

	public static Rect AttributeToRect(XmlAttribute attribute, Rect defaultValue) {

		if(attribute == null) {

			return defaultValue;

		}

		string[] values = attribute.Value.Split(',');

		return new Rect(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2]),
			XmlConvert.ToSingle(values[3])
		);

	}

	public static XmlAttribute CreateAttribute(XmlDocument doc, string name, Color color) {

		XmlAttribute node = doc.CreateAttribute(name);

		// Color attributes allow six decimals per channel, in r, g, b, a order, which
		// AttributeToColor reads back.
		node.Value = string.Format(CultureInfo.InvariantCulture, "{0:0.0#####},{1:0.0#####},{2:0.0#####},{3:0.0#####}", color.r, color.g, color.b, color.a);

		return node;

	}

	public static XmlElement CreateElement(XmlDocument doc, string name, Color color) {

		XmlElement node = doc.CreateElement(name);

		// Each channel becomes its own float attribute, so the element has no text, and
		// ElementToColor reads these four names.
		node.Attributes.Append(CreateAttribute(doc, "r", color.r));
		node.Attributes.Append(CreateAttribute(doc, "g", color.g));
		node.Attributes.Append(CreateAttribute(doc, "b", color.b));
		node.Attributes.Append(CreateAttribute(doc, "a", color.a));

		return (node);

	}

	public static Color AttributeToColor(XmlAttribute attribute, Color defaultColor) {

		if(attribute == null) {

			return defaultColor;

		}

		string[] values = attribute.Value.Split(',');

		// Four comma-separated parts in r, g, b, a order are required, and the values are not
		// clamped to 0..1.
		return new Color(
			XmlConvert.ToSingle(values[0]),
			XmlConvert.ToSingle(values[1]),
			XmlConvert.ToSingle(values[2]),
			XmlConvert.ToSingle(values[3])
		);

	}

	public static Color ElementToColor(XmlElement child) {

		return XmlHelper.ElementToColor(child, Color.white);

	}

	public static Color ElementToColor(XmlElement child, Color defaultColor) {

		if(child == null) {

			return defaultColor;

		}

		// All four attributes must exist; for a missing one the indexer returns null and reading
		// Value throws.
		float R = XmlConvert.ToSingle(child.Attributes["r"].Value);
		float G = XmlConvert.ToSingle(child.Attributes["g"].Value);
		float B = XmlConvert.ToSingle(child.Attributes["b"].Value);
		float A = XmlConvert.ToSingle(child.Attributes["a"].Value);

		return new Color(R, G, B, A);

	}

}
