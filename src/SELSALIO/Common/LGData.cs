/*
 * Holds an in-memory XML-like tree. Each node has a name, a text value, an ordered list of child
 * nodes, and string attributes whose keys are kept in the order they were first added. Lookups and
 * setters take dot-separated paths such as "a.b.c": each segment except the last names a child,
 * and the last names a child or an attribute. fromString fills the tree by streaming an
 * XmlTextReader through beginElement and endElement, which use m_current and m_parent as a stack.
 * toString writes the tree back out as XML text, and a root named "error" marks a server error
 * reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using UnityEngine;

namespace SELSALIO.Common
{
    public class LGData : LGObject
    {
        private string m_name;
        private string m_data;
        /// <summary>
        /// Children in document order; names may repeat, and every lookup by name returns the first
        /// match.
        /// </summary>
        private ArrayList m_nodes;
        /// <summary>
        /// Attribute values are stored as strings; m_keys holds the same keys in the order they
        /// were first added, and toString and attr(int) rely on that order.
        /// </summary>
        private Hashtable m_attrs;
        private ArrayList m_keys;
        
        /// <summary>
        /// Parse state only: m_current is the element being built, and m_parent links a node to its
        /// enclosing element, forming the stack while fromString runs.
        /// </summary>
        private LGData m_current;
        private LGData m_parent;
	    
	    public LGData()
	    {
            m_nodes = new ArrayList();
            m_attrs = new Hashtable();
            m_keys = new ArrayList();
            m_current = null;
            m_parent = null;
            m_name = string.Empty;
	    }
	    public LGData(string name)
	    {
            m_nodes = new ArrayList();
            m_attrs = new Hashtable();
            m_keys = new ArrayList();
            m_current = null;
            m_parent = null;
            m_name = name;
	    }
	    
	    public static LGData lgData()
	    {
		    return new LGData();
	    }
	    public static LGData lgData(string name)
	    {
		    return new LGData(name);
	    }
	    /// <summary>
	    /// Returns null rather than the object when the text is not well-formed XML.
	    /// </summary>
	    public static LGData lgDataFromString(string data)
	    {
		    LGData xdata = new LGData();
		    if(!xdata.fromString(data)) return null;
		    return xdata;
	    }
	    /// <summary>
	    /// Returns null if the resource is missing or its text fails to parse.
	    /// </summary>
	    public static LGData lgDataFromResource(string path)
	    {
		    LGData data = new LGData();
		    if(!data.fromResource(path)) return null;
		    return data;
	    }
		
	    public bool isError()
	    {
		    return (error() != 0);
	    }
	    /// <summary>
	    /// A code is returned only when this node is named "error", and "id" is preferred over
	    /// "code". For &lt;error code="5"/&gt; the result is 5. Any other node name gives 0, and so
	    /// does an error node whose code reads as 0, in which case isError reports false.
	    /// </summary>
	    public int error()
	    {
		    if(!isName("error")) return 0;
		    if(isAttr("id")) return attrInt("id");
		    return attrInt("code");
	    }
		
	    public bool isName(string name)
	    {
		    return m_name == name;
	    }
		
	    public string name()
	    {
		    return m_name;
	    }
	    public void nameSet(string name)
	    {
		    m_name = name;
	    }
		
	    public string data()
	    {
		    return m_data;
	    }
	    public void dataSet(string data)
	    {
		    m_data = data;
	    }
		
	    public bool isNode(string name)
	    {
		    return node(name) != null;
	    }
	    public LGData node(string name)
	    {
            // Walks the path one segment at a time. For "a.b" it moves to the first child named a,
            // then returns that child's first child named b. A missing segment sets data to null,
            // which ends the loop and returns null.
            string[] names = name.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(data.nodeIndex(names[i])), i++)
            {
                if (i == names.Length - 1)
                {
                    return data.node(data.nodeIndex(names[i]));
                }
            }
		    return null;
	    }
	    public LGData node(int i)
	    {
            // Out-of-range indexes, including the -1 that nodeIndex returns for a missing name,
            // give null instead of throwing.
            return (i >= 0 && i < m_nodes.Count) ? (LGData)m_nodes[i] : null;
	    }
	    public int nodeIndex(string name)
	    {
		    for(int i=0;i<m_nodes.Count;i++)
		    {
			    LGData node = (LGData)m_nodes[i];
			    if(node.name() == name) return i;
		    }
		    return-1;
	    }
	    public int nodeCount()
	    {
		    return m_nodes.Count;
	    }
	    /// <summary>
	    /// For a single name, a child is added only if none with that name exists; otherwise the
	    /// final node(path) returns the existing one, so names are not duplicated. For a dotted
	    /// path each missing segment is created under its parent in turn, and the node at the full
	    /// path is returned.
	    /// </summary>
	    public LGData nodeAdd(string path)
	    {
            string[] names = path.Split('.');
            if (names.Length == 1)
            {
                if (!this.isNode(path))
                {
                    LGData newData = new LGData(path);
                    m_nodes.Add(newData);
                    return newData;
                }
            }
		    else
		    {
                LGData data = this;
                for (int i = 0; i < names.Length; i++)
                {
                    LGData parent = data;
                    data = data.node(names[i]);
                    if (data == null)
                        data = parent.nodeAdd(names[i]);
                    if (data == null)
                        return null;
                }
		    }
            return node(path);
	    }
	    /// <summary>
	    /// Appends the given reference without checking its name, so this overload can add a second
	    /// child with the same name; m_parent is not set on it.
	    /// </summary>
	    public LGData nodeAdd(LGData node)
	    {
            m_nodes.Add(node);
            return node;
	    }
        /// <summary>
        /// Removes only the first direct child with that name. The search breaks before removing,
        /// so the list is not changed while it is being enumerated.
        /// </summary>
        public void nodeDel(string name)
        {
            LGData remNode = null;
            foreach (LGData node in m_nodes)
            {
                if (node.m_name == name)
                {
                    remNode = node;
                    break;
                }
            }
            if (remNode != null)
            {
                m_nodes.Remove(remNode);
            }
        }
	    /// <summary>
	    /// Creates any missing nodes along the path, then appends the given node under the last
	    /// one; with path "a.b" the node becomes a child of b, which sits inside a.
	    /// </summary>
	    public LGData nodeAdd(LGData node, string path)
	    {
            string[] names = path.Split('.');
		    LGData data = this;
            for (int i = 0; i < names.Length; i++)
            {
                LGData parent = data;
                data = data.node(names[i]);
                if (data == null)
                    data = parent.nodeAdd(names[i]);
                if (data == null)
                    return null;
            }
		    return data.nodeAdd(node);
	    }
	    
	    /// <summary>
	    /// Segments before the last are followed as child names, and the last one is looked up in
	    /// that node's attributes. A missing intermediate child ends the loop and gives false.
	    /// </summary>
	    public bool isAttr(string path)
	    {
            string[] names = path.Split('.');
		    LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
                {
                    return data.m_attrs[names[i]] != null;
                }
            }
		    return false;
	    }
	    /// <summary>
	    /// Returns null when an intermediate node or the final attribute is missing.
	    /// </summary>
	    public string attr(string path)
	    {
            string[] names = path.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
                {
                    return (string)data.m_attrs[names[i]];
                }
            }
		    return null;
	    }
	    /// <summary>
	    /// Same lookup as attr(string): the stored string is returned without conversion.
	    /// </summary>
	    public string attrStr(string path)
	    {
            string[] names = path.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
                {
                    return (string)data.m_attrs[names[i]];
                }
            }
		    return null;
	    }
	    /// <summary>
	    /// A missing intermediate node gives 0. A missing final attribute passes null to
	    /// LGCommon.stringToInt, and the value it returns for null is the result.
	    /// </summary>
	    public int attrInt(string path)
	    {
            string[] names = path.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
			    {
                    return LGCommon.stringToInt((string)data.m_attrs[names[i]]);
			    }
		    }
		    return 0;
	    }
	    public long attrLong(string path)
	    {
            string[] names = path.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
			    {
                    return LGCommon.stringToLong((string)data.m_attrs[names[i]]);
			    }
            }
            return 0;
	    }
	    public double attrDouble(string path)
	    {
            string[] names = path.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
			    {
                    return LGCommon.stringToDouble((string)data.m_attrs[names[i]]);
			    }
            }
		    return 0;
	    }
	    public bool attrBool(string path)
	    {
            string[] names = path.Split('.');
            LGData data = this;
            for (int i = 0; data != null && i < names.Length; data = data.node(names[i]), i++)
            {
                if (i == names.Length - 1)
			    {
                    return LGCommon.stringToBool((string)data.m_attrs[names[i]]);
			    }
		    }
		    return false;
	    }
	    /// <summary>
	    /// attr(int) reads m_keys, which the attrAdd methods extend only when the key had no value
	    /// yet, so overwriting an attribute neither reorders nor duplicates its key.
	    /// </summary>
	    public int attrCount()
	    {
		    return m_attrs.Count;
	    }
	    public string attr(int i)
	    {
		    return m_keys[i] as string;
	    }
	    /// <summary>
	    /// Stores data.ToString(), so any value is kept as text, and missing intermediate nodes are
	    /// created on the way. For attrAdd("user.id", 7) on an empty tree, a child "user" is added
	    /// and given the attribute id="7".
	    /// </summary>
	    public void attrAdd(string path, object data)
	    {
            data = data.ToString();
            string[] names = path.Split('.');
            LGData cdata = this;
            for (int i = 0; i < names.Length; i++)
            {
                if (i == names.Length - 1)
                {
                    if (cdata.m_attrs[names[i]] == null)
                        cdata.m_keys.Add(names[i]);
                    cdata.m_attrs[names[i]] = data;
                }
                else
                {
                    if (!cdata.isNode(names[i]))
                        cdata.nodeAdd(names[i]);
                    cdata = cdata.node(names[i]);
                }
            }
	    }
	    /// <summary>
	    /// Stores the string exactly as given, with no conversion.
	    /// </summary>
	    public void attrAddStr(string path, string data)
	    {
            string[] names = path.Split('.');
            LGData cdata = this;
            for (int i = 0; i < names.Length; i++)
            {
                if (i == names.Length - 1)
                {
                    if (cdata.m_attrs[names[i]] == null)
                        cdata.m_keys.Add(names[i]);
                    cdata.m_attrs[names[i]] = data;
                }
                else
                {
                    if (!cdata.isNode(names[i]))
                        cdata.nodeAdd(names[i]);
                    cdata = cdata.node(names[i]);
                }
            }
	    }
	    public void attrAddInt(string path, int data)
	    {
            string[] names = path.Split('.');
            LGData cdata = this;
            for (int i = 0; i < names.Length; i++)
            {
                if (i == names.Length - 1)
                {
                    if (cdata.m_attrs[names[i]] == null)
                        cdata.m_keys.Add(names[i]);
                    cdata.m_attrs[names[i]] = data.ToString();
                }
                else
                {
                    if (!cdata.isNode(names[i]))
                        cdata.nodeAdd(names[i]);
                    cdata = cdata.node(names[i]);
                }
            }
	    }
	    public void attrAddLong(string path, long data)
	    {
            string[] names = path.Split('.');
            LGData cdata = this;
            for (int i = 0; i < names.Length; i++)
            {
                if (i == names.Length - 1)
                {
                    if (cdata.m_attrs[names[i]] == null)
                        cdata.m_keys.Add(names[i]);
                    cdata.m_attrs[names[i]] = data.ToString();
                }
                else
                {
                    if (!cdata.isNode(names[i]))
                        cdata.nodeAdd(names[i]);
                    cdata = cdata.node(names[i]);
                }
            }
	    }
	    public void attrAddBool(string path, bool data)
	    {
            string[] names = path.Split('.');
            LGData cdata = this;
            for (int i = 0; i < names.Length; i++)
            {
                if (i == names.Length - 1)
                {
                    if (cdata.m_attrs[names[i]] == null)
                        cdata.m_keys.Add(names[i]);
                    // Booleans are written as "1" and "0"; attrBool reads them back through
                    // LGCommon.stringToBool.
                    cdata.m_attrs[names[i]] = data ? "1" : "0";
                }
                else
                {
                    if (!cdata.isNode(names[i]))
                        cdata.nodeAdd(names[i]);
                    cdata = cdata.node(names[i]);
                }
            }
	    }
	    /// <summary>
	    /// Overwrites only an attribute that already exists and reports whether it did. A missing
	    /// final key returns false and adds nothing, although missing intermediate nodes are still
	    /// created on the way. A null value throws.
	    /// </summary>
	    public bool attrSet(string path, object data)
	    {
		    if(data == null)
            {
                data = null;
                throw new Exception();
            }
            data = data.ToString();
            string[] names = path.Split('.');
            LGData cdata = this;
            for (int i = 0; i < names.Length; i++)
            {
                if (i == names.Length - 1)
                {
                    if (cdata.m_attrs[names[i]] == null)
                        return false;
                    cdata.m_attrs[names[i]] = data;
                    return true;
                }
                else
                {
                    if (!cdata.isNode(names[i]))
                        cdata.nodeAdd(names[i]);
                    cdata = cdata.node(names[i]);
                }
            }

		    return false;
	    }

        /// <summary>
        /// Loads a TextAsset through Unity's Resources, so the path is relative to a Resources
        /// folder and has no file extension.
        /// </summary>
        public bool fromResource(string path)
        {
            TextAsset data = Resources.Load<TextAsset>(path);
            if (data == null)
            {
                return false;
            }
            return fromString(data.text);
        }

        public bool fromString(string data)
        {
            StringReader stringReader = new StringReader(data);
            XmlTextReader xmlreader = new XmlTextReader(stringReader);
            // A null XmlResolver stops the reader from fetching external resources such as a
            // referenced DTD.
            xmlreader.XmlResolver = null;
            // Clears the parse state so a reused object starts with an empty stack.
            m_current = null;
            m_parent = null;
            try
            {
                while (xmlreader.Read())
                {
                    WriteNodeInfo(xmlreader);
                }
            }
            catch (XmlException)
            {
                return false;
            }

            return true;
        }

        private void WriteNodeInfo(XmlReader xmlreader)
        {
            switch (xmlreader.NodeType)
            {
                case XmlNodeType.Element:
					// IsEmptyElement must be read before beginElement, because moving through the
					// attributes changes the reader's position. A self-closing tag such as <a/>
					// produces no EndElement, so it is closed here.
					bool endElement = xmlreader.IsEmptyElement;
                    this.beginElement(xmlreader);
					if(endElement)
						this.endElement(xmlreader);
                    break;
                case XmlNodeType.Text:
                    // Text pieces are appended to the open element's value; CDATA, comments and
                    // whitespace are dropped by the cases below.
                    m_current.m_data += xmlreader.Value;
                    break;
                case XmlNodeType.CDATA:
                    break;
                case XmlNodeType.ProcessingInstruction:
                    break;
                case XmlNodeType.Comment:
                    break;
                case XmlNodeType.Document:
                    break;
                case XmlNodeType.Whitespace:
                    break;
                case XmlNodeType.SignificantWhitespace:
                    break;
                case XmlNodeType.EndElement:
                    this.endElement(xmlreader);
                    break;
            }
        }

        /// <summary>
        /// Builds a node from the element name and its attributes, then pushes it by making it
        /// m_current, with the previous current node as its parent; it is not yet attached to that
        /// parent.
        /// </summary>
        private void beginElement(XmlReader xmlreader)
        {
            var name = xmlreader.Name;
            LGData node = new LGData(name);
            node.dataSet(xmlreader.Value);
            while (xmlreader.MoveToNextAttribute())
            {
                node.attrAdd(xmlreader.Name, xmlreader.Value);
            }
            node.m_parent = m_current;
            m_current = node;
        }

        /// <summary>
        /// Pops the current node. A node with no parent is the root, and its contents are copied
        /// into this object, so the parsed tree becomes this instance. Any other node is appended
        /// to its parent's children. Document order is kept because a child closes before its later
        /// siblings open.
        /// </summary>
        private void endElement(XmlReader xmlreader)
        {
            if(m_current.m_parent == null)
            {
                m_name = m_current.m_name;
                m_data = m_current.m_data;
                m_attrs = m_current.m_attrs;
                m_keys = m_current.m_keys;
                m_nodes = m_current.m_nodes;
                m_current = null;
            }
            else
            {
                m_current.m_parent.m_nodes.Add(m_current);
                m_current = m_current.m_parent;
            }
        }

        /// <summary>
        /// Writes attributes in m_keys order, escaping values through SecurityElement.Escape. A
        /// node with no children and no text becomes a self-closing tag such as &lt;a x="1"/&gt;.
        /// Otherwise the escaped text comes first, then the children, then the closing tag.
        /// </summary>
        public string toString()
        {
            string data = string.Empty;
            data += "<" + m_name;
            int i, j;
            for (i = 0; i < m_attrs.Count; i++)
                data += " " + m_keys[i] + "=\"" + SecurityElement.Escape((string)m_attrs[m_keys[i]]) + "\"";
            if (m_nodes.Count == 0)
            {
                if (m_data == null || m_data.Length == 0)
                    return data + "/>";
            }
            data += ">" + (m_data != null && m_data.Length> 0 ? SecurityElement.Escape(m_data) : string.Empty);
            for (j = 0; j < m_nodes.Count; j++)
                data += node(j).toString();
            data += "</" + m_name + ">";
            return data;
        }

        /// <summary>
        /// Same output as toString, except that a newline and two spaces go before each direct
        /// child; the children are written with toString, so deeper levels stay on one line.
        /// </summary>
        public string toPrettyString()
        {
            string data = string.Empty;
            data += "<" + m_name;
            int i, j;
            for (i = 0; i < m_attrs.Count; i++)
                data += " " + m_keys[i] + "=\"" + SecurityElement.Escape((string)m_attrs[m_keys[i]]) + "\"";
            if (m_nodes.Count == 0)
            {
                if (m_data == null || m_data.Length == 0)
                    return data + "/>";
            }
            data += ">" + (m_data != null && m_data.Length > 0 ? SecurityElement.Escape(m_data) : string.Empty);
            for (j = 0; j < m_nodes.Count; j++)
                data += "\n  " + node(j).toString();
            data += "</" + m_name + ">";
            return data;
        }
	}
}
