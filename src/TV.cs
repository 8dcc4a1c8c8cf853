using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Text;

/// <summary>
/// Exports the values of form fields as FDF (Z), XFDF (u) or JSON (C). Each field with a value
/// is written under its full name; push buttons, signature fields and fields without a value are
/// left out, and a name met again is written once. A value is a text (check boxes and radio buttons give their state name) or a list of
/// texts (choice fields with several items selected).
/// </summary>
internal static class TV
{
	private static IEnumerable<KeyValuePair<string, object>> GetValues(PdfFieldCollection fields)
	{
		HashSet<string> names = new HashSet<string>();
		foreach (PdfField field in fields)
		{
			if (field.FieldType == PdfFieldType.Button || field.FieldType == PdfFieldType.Signature || field.Name == null || !names.Add(field.Name))
				continue;
			object value = field.Value;
			if (value == null)
				continue;
			if (value is string text)
			{
				yield return new KeyValuePair<string, object>(field.Name, text);
			}
			else if (value is IEnumerable items)
			{
				yield return new KeyValuePair<string, object>(field.Name, items.Cast<object>().Select(item => item?.ToString() ?? string.Empty).ToArray());
			}
			else
			{
				yield return new KeyValuePair<string, object>(field.Name, value.ToString());
			}
		}
	}

	private static bool IsStateName(PdfFieldCollection fields, string name)
	{
		PdfField field = fields[name];
		return field != null && (field.FieldType == PdfFieldType.CheckBox || field.FieldType == PdfFieldType.RadioButton);
	}

	/// <summary>
	/// Writes an FDF file: one /Fields array in the /FDF dictionary of the root object. Check box
	/// and radio button states are written as names, other values as text strings.
	/// </summary>
	internal static void Z(Stream stream, PdfFieldCollection fields)
	{
		MemoryStream output = new MemoryStream();
		void Write(string text)
		{
			byte[] bytes = PdfEncoding.PDFDoc.GetBytes(text);
			output.Write(bytes, 0, bytes.Length);
		}

		Write("%FDF-1.2\n");
		output.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);
		Write("1 0 obj\n<< /FDF << /Fields [");
		foreach (KeyValuePair<string, object> entry in GetValues(fields))
		{
			Write("\n<< /T ");
			WriteString(output, entry.Key);
			Write(" /V ");
			if (entry.Value is string[] values)
			{
				Write("[");
				foreach (string value in values)
				{
					WriteString(output, value);
					Write(" ");
				}
				Write("]");
			}
			else if (IsStateName(fields, entry.Key))
			{
				Write("/");
				foreach (byte b in Encoding.UTF8.GetBytes((string)entry.Value))
				{
					if (b > 0x20 && b < 0x7F && "#()<>[]{}/%".IndexOf((char)b) < 0)
						output.WriteByte(b);
					else
						Write("#" + b.ToString("X2"));
				}
			}
			else
			{
				WriteString(output, (string)entry.Value);
			}
			Write(" >>");
		}
		Write("\n] >> >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n");
		output.WriteTo(stream);
	}

	/// <summary>
	/// A literal string in PDFDocEncoding when every character fits, else in UTF-16BE.
	/// </summary>
	private static void WriteString(MemoryStream output, string text)
	{
		byte[] bytes = PdfEncoding.PDFDoc.GetBytes(text);
		if (bytes.Length != text.Length)
			bytes = PdfEncoding.UTF16BE.GetBytes(text);
		output.WriteByte((byte)'(');
		foreach (byte b in bytes)
		{
			if (b == '(' || b == ')' || b == '\\')
			{
				output.WriteByte((byte)'\\');
				output.WriteByte(b);
			}
			else if (b < 0x20 || b > 0x7E)
			{
				byte[] octal = Encoding.ASCII.GetBytes("\\" + System.Convert.ToString(b, 8).PadLeft(3, '0'));
				output.Write(octal, 0, octal.Length);
			}
			else
			{
				output.WriteByte(b);
			}
		}
		output.WriteByte((byte)')');
	}

	/// <summary>
	/// Writes an XFDF document: a field element with one value element per value.
	/// </summary>
	internal static void u(Stream stream, PdfFieldCollection fields)
	{
		XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false };
		using (XmlWriter writer = XmlWriter.Create(stream, settings))
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("xfdf", "http://ns.adobe.com/xfdf/");
			writer.WriteAttributeString("xml", "space", null, "preserve");
			writer.WriteStartElement("fields", "http://ns.adobe.com/xfdf/");
			foreach (KeyValuePair<string, object> entry in GetValues(fields))
			{
				writer.WriteStartElement("field", "http://ns.adobe.com/xfdf/");
				writer.WriteAttributeString("name", entry.Key);
				foreach (string value in entry.Value as string[] ?? new[] { (string)entry.Value })
				{
					writer.WriteElementString("value", "http://ns.adobe.com/xfdf/", value);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
	}

	/// <summary>
	/// Writes a JSON object with one member per field: a string, or an array of strings.
	/// </summary>
	internal static void C(Stream stream, PdfFieldCollection fields)
	{
		using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, object> entry in GetValues(fields))
			{
				if (entry.Value is string[] values)
				{
					writer.WriteStartArray(entry.Key);
					foreach (string value in values)
						writer.WriteStringValue(value);
					writer.WriteEndArray();
				}
				else
				{
					writer.WriteString(entry.Key, (string)entry.Value);
				}
			}
			writer.WriteEndObject();
		}
	}
}
