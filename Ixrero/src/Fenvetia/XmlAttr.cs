/*
 * Holds named XML nodes, each linked to its parent, so a bad value can be reported with the chain
 * of node names above it.
 */
using System;

namespace Fenvetia
{
    public class __xmlnode
    {
        public String name;

        //the parent of this node
        public __xmlnode parent;

        public virtual void TraceParent(ref String inv)
        {
            inv = name + ":\n:" + inv;
            if (parent != null)
                parent.TraceParent(ref inv);
        }
    }

    public class XmlAttr : __xmlnode
    {
        public XmlValue attrValue;
    }
}
