using System.Collections;
using System.Collections.Generic;

namespace SBS.XML
{
	/// <summary>
	/// An element read by XMLReader: its tag, its text, its attributes and its child elements.
	/// </summary>
	public class XMLNode
	{
		public string tagName = "";
		// The element's own text (its text and CDATA children, joined).
		public string cdata = "";
		public Dictionary<string, string> attributes = new Dictionary<string, string>();
		// The child elements, as XMLNode.
		public ArrayList children = new ArrayList();
	}
}
