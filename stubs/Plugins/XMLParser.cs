// Stand-in for the Unity-wiki "Lightweight XML parser" script (XMLParser, XMLNode, XMLNodeList), written for this build on System.Xml.
using System.Collections;
using System.Xml;

public class XMLParser
{
	// Root node: root[tag] = XMLNodeList of the document element, so paths start "data>0>...".
	public XMLNode Parse(string content)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(content.TrimStart('\uFEFF'));
		XMLNode root = new XMLNode();
		root["_text"] = "";
		AddElement(root, doc.DocumentElement);
		return root;
	}

	private static void AddElement(XMLNode parent, XmlElement element)
	{
		XMLNode node = new XMLNode();
		node["_name"] = element.Name;
		foreach (XmlAttribute attr in element.Attributes)
		{
			node["@" + attr.Name] = attr.Value;
		}
		string sText = "";
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child is XmlElement)
				AddElement(node, (XmlElement)child);
			else if (child is XmlText || child is XmlCDataSection)
				sText += child.Value;
		}
		node["_text"] = sText;
		XMLNodeList list = parent[element.Name] as XMLNodeList;
		if (list == null)
		{
			list = new XMLNodeList();
			parent[element.Name] = list;
		}
		list.Add(node);
	}
}

public class XMLNode : Hashtable
{
	public XMLNodeList GetNodeList(string path) { return GetObject(path) as XMLNodeList; }

	public string GetValue(string path) { return GetObject(path) as string; }

	// Path "a>0>b": a tag name, then an index into its list, alternating; null where a key is missing.
	private object GetObject(string path)
	{
		string[] bits = path.Split('>');
		XMLNode currentNode = this;
		XMLNodeList currentList = null;
		bool bListMode = false;
		for (int i = 0; i < bits.Length; i++)
		{
			if (bListMode)
			{
				currentNode = currentList[int.Parse(bits[i])];
				bListMode = false;
			}
			else
			{
				object ob = currentNode[bits[i]];
				if (ob is XMLNodeList)
				{
					currentList = (XMLNodeList)ob;
					bListMode = true;
				}
				else
				{
					return ob;
				}
			}
		}
		return bListMode ? (object)currentList : currentNode;
	}
}

public class XMLNodeList : ArrayList
{
	public new XMLNode this[int index]
	{
		get { return (XMLNode)base[index]; }
		set { base[index] = value; }
	}
}
