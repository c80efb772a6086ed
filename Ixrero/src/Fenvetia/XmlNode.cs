/*
 * Reads an XML file with System.Xml's XmlDocument and copies it into a tree of XmlNode objects,
 * each holding its child elements, its attributes and its trimmed text, with every node, attribute
 * and value linked to its parent. Load starts the copy at the document's root element, and Read
 * calls itself for each child element. The lookups e, av and ev search by exact name and return
 * the first match. When nothing matches they go through Missing, which always throws, and prints a
 * trace of the parents first while ErrorOut is set.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Fenvetia
{
    /// <summary>
    /// An element read from an XML file: its child elements, attributes and text
    /// </summary>
    public class XmlNode : __xmlnode
    {
        //while set, a missing name is reported with its parents' trace
        public static bool ErrorOut;

        public List<XmlNode> elements = new List<XmlNode>();
        public List<XmlAttr> attributes = new List<XmlAttr>();
        public XmlValue value;

        //reads the root element of a file
        public static XmlNode Load(String fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            return Read(doc.DocumentElement, null);
        }

        private static XmlNode Read(XmlElement element, __xmlnode parent)
        {
            XmlNode node = new XmlNode();
            node.name = element.Name;
            node.parent = parent;
            node.value.parent = node;
            // The text starts empty so that each text piece found below can be appended with +=.
            node.value.str = "";

            foreach (XmlAttribute a in element.Attributes)
            {
                XmlAttr attr = new XmlAttr();
                attr.name = a.Name;
                attr.parent = node;
                attr.attrValue.str = a.Value;
                attr.attrValue.parent = attr;
                node.attributes.Add(attr);
            }

            // Text and CDATA pieces are joined in document order around child elements, so
            // "a<b/>c" gives the text "ac"; comments and other node kinds add nothing.
            foreach (System.Xml.XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                    node.elements.Add(Read((XmlElement)child, node));
                else if (child is XmlText || child is XmlCDataSection)
                    node.value.str += child.Value;
            }

            // Only the joined text is trimmed, so whitespace between pieces stays; " a <b/> c "
            // becomes "a  c".
            node.value.str = node.value.str.Trim();
            return node;
        }

        void Missing(String what, String missing)
        {
            if (ErrorOut)
            {
                string inv = "[the " + what + " '" + missing + "' is missing]\n";
                TraceParent(ref inv);
                Console.WriteLine(inv);
            }

            // Missing never returns, so the return lines after each call to it are not reached; a
            // lookup of "x" under "root" throws "missing element 'x' in 'root'".
            throw new Exception("missing " + what + " '" + missing + "' in '" + name + "'");
        }

        //child element
        public XmlNode e(String name)
        {
            // The first child with that exact, case-sensitive name wins, and later children with
            // the same name cannot be reached through e.
            foreach (XmlNode n in elements)
            {
                if (n.name == name)
                    return n;
            }

            Missing("element", name);
            return null;
        }

        //attribute value
        public XmlValue av(String name)
        {
            foreach (XmlAttr a in attributes)
            {
                if (a.name == name)
                    return a.attrValue;
            }

            Missing("attribute", name);
            return new XmlValue();
        }

        //child element's text
        public XmlValue ev(String name)
        {
            // Throws through e when there is no child of that name, instead of returning an empty
            // value.
            return e(name).value;
        }
    }
}
