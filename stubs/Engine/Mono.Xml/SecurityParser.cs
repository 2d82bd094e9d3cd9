// Stand-in for Mono's Mono.Xml.SecurityParser: reads an XML document into a System.Security.SecurityElement
// tree (tag, attributes, text, children), parsing with System.Xml.
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace Mono.Xml
{
	public class SecurityParser
	{
		private SecurityElement _root;

		/// <summary>Parses the document; malformed XML throws XmlException.</summary>
		public void LoadXml(string xml)
		{
			if (xml == null)
			{
				throw new ArgumentNullException(nameof(xml));
			}
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Ignore,
				IgnoreComments = true,
				IgnoreProcessingInstructions = true,
				XmlResolver = null
			};
			using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
			{
				reader.MoveToContent();
				_root = ReadElement(reader);
			}
		}

		/// <summary>The root element of the last document loaded, or null before any.</summary>
		public SecurityElement ToXml()
		{
			return _root;
		}

		/// <summary>Reads the element the reader is on, up to and past its end tag.</summary>
		private static SecurityElement ReadElement(XmlReader reader)
		{
			SecurityElement element = new SecurityElement(reader.Name);
			if (reader.HasAttributes)
			{
				while (reader.MoveToNextAttribute())
				{
					element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return element;
			}

			StringBuilder text = null;
			reader.Read();
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						element.AddChild(ReadElement(reader));
						continue;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace:
						text = text ?? new StringBuilder();
						text.Append(reader.Value);
						break;
				}
				if (!reader.Read())
				{
					throw new XmlException("Unexpected end of document in <" + element.Tag + ">");
				}
			}
			reader.Read();
			if (text != null)
			{
				element.Text = SecurityElement.Escape(text.ToString().Trim());
			}
			return element;
		}
	}
}
