using System.Text;
using System.Xml;

namespace SBS.XML
{
	/// <summary>
	/// Reads an XML text into a tree of XMLNode. The node returned stands for the document; its
	/// children[0] is the document element.
	/// </summary>
	public class XMLReader
	{
		public XMLNode read(string xml)
		{
			XmlDocument doc = new XmlDocument();
			// A null resolver stops external entities and DTDs from being fetched while parsing.
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			XMLNode root = new XMLNode();
			root.children.Add(Convert(doc.DocumentElement));
			return root;
		}

		private static XMLNode Convert(XmlElement element)
		{
			XMLNode node = new XMLNode();
			node.tagName = element.Name;

			foreach (XmlAttribute attribute in element.Attributes)
			{
				node.attributes[attribute.Name] = attribute.Value;
			}

			StringBuilder text = new StringBuilder();
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					node.children.Add(Convert((XmlElement)child));
				}
				else if (child is XmlText || child is XmlCDataSection)
				{
					text.Append(child.Value);
				}
			}
			node.cdata = text.ToString();

			return node;
		}
	}
}
