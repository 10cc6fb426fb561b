/*
 * Reads typed values from an XML file as a tree of groups and sets. Open loads the file and wraps
 * the element named by the root tag as the root group, and it must run before any read. Reads made
 * on the reader itself go to the innermost group entered with PushGroup, or to the root group when
 * none is pushed. Within a group, a capitalised value name is read from the first child element of
 * that name and any other name from an attribute, with the caller's default handed along. Missing
 * sets and groups throw ArgumentException instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class XmlContentReader : ContentReader {

    /// <summary>
    /// Holds the set element's children wrapped as groups; the array is built once in the
    /// constructor and is not rebuilt afterwards.
    /// </summary>
    public class XmlContentSet : ContentReader.Set {

        private XmlNode _node;
        private ContentReader.Group[] _groups;

        public XmlContentSet(XmlContentReader reader, XmlNode nSet, string tag)
        {
            _node = nSet;
            
            List<XmlContentGroup> nodes = new List<XmlContentGroup>();

            // With a tag, only children whose name equals it become groups, so tag "Item" skips a
            // sibling "Note"; with a null or empty tag every child node becomes a group, including
            // any comment or text node.
            if (! string.IsNullOrEmpty(tag))
            {
                foreach (XmlNode n in _node.ChildNodes)
                {
                    if (n.Name == tag) {
                        nodes.Add(new XmlContentGroup(reader, n));
                    }
                }
            } else {
                foreach (XmlNode n in _node.ChildNodes) {
                    nodes.Add(new XmlContentGroup(reader, n));
                }
            }

            _groups = nodes.ToArray();
        }

        /// <summary>
        /// Counts the groups kept by the filter, not all children of the set element.
        /// </summary>
        public override int count { get { return _groups.Length; } }

        public override IEnumerator GetEnumerator()
        {
            return _groups.GetEnumerator();
        }
    }

    /// <summary>
    /// Wraps one XML node and answers reads relative to it; the reader reference is passed on so
    /// that nested groups and sets share it.
    /// </summary>
    public class XmlContentGroup : ContentReader.Group {
        private XmlContentReader _reader;
        private XmlNode _node;

        public XmlContentGroup(XmlContentReader reader, XmlNode node)
        {
            _reader = reader;
            _node = node;
        }

        public override string name {
            get { return _node.Name; }
        }

        public override ContentReader.Set ReadSet(string name, string filter)
        {
            // The indexer returns the first child element with this name, so when names repeat
            // only the first is found.
            XmlNode nSet = _node[name];
            if (nSet == null) {
                throw new System.ArgumentException("XmlContentReader::ReadSet - Set of name '" + name + "' doesn't exist!");
            }
            return new XmlContentSet(_reader, nSet, filter);
        }
        public override ContentReader.Group ReadGroup(string name)
        {
            XmlNode nGroup = _node[name];
            if (nGroup == null) {
                throw new System.ArgumentException("XmlContentReader::ReadGroup - Group of name '" + name + "' doesn't exist!");
            }
            return new XmlContentGroup(_reader, nGroup);
        }
        public override bool ReadBoolean(string name, bool defaultValue)
        {
            // Capitalised names map to child elements and others to attributes, matching how
            // XmlContentWriter stores them; an absent element or attribute reaches XmlHelper as
            // null together with the default.
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToBoolean(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToBoolean(_node.Attributes[name], defaultValue);
        }
        public override float ReadFloat(string name, float defaultValue)
        {
            if (IsCapitalized(name)) {               
                return XmlHelper.ElementToSingle(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToSingle(_node.Attributes[name], defaultValue);
        }
        public override int ReadInt(string name, int defaultValue)
        {
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToInt(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToInt(_node.Attributes[name], defaultValue);
        }
        public override string ReadString(string name, string defaultValue)
        {
            if (IsCapitalized(name)) {
                // An element yields its InnerText and an attribute its Value; if neither exists,
                // defaultValue is returned as given, even when it is null.
                return _node[name] != null ? _node[name].InnerText : defaultValue;
            }
            return _node.Attributes[name] != null ? _node.Attributes[name].Value : defaultValue;
        }
        public override Color ReadColor(string name, Color defaultValue)
        {
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToColor(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToColor(_node.Attributes[name], defaultValue);
        }
        public override Vector2 ReadVec2(string name, Vector2 defaultValue)
        {
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToVec2(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToVec2(_node.Attributes[name], defaultValue);
        }
        public override Vector3 ReadVec3(string name, Vector3 defaultValue)
        {
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToVec3(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToVec3(_node.Attributes[name], defaultValue);
        }
        public override Quaternion ReadQuaternion(string name, Quaternion defaultValue)
        {
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToQuat(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToQuat(_node.Attributes[name], defaultValue);
        }
        public override Rect ReadRect(string name, Rect defaultValue)
        {
            if (IsCapitalized(name)) {
                return XmlHelper.ElementToRect(_node[name], defaultValue);
            }
            return XmlHelper.AttributeToRect(_node.Attributes[name], defaultValue);
        }
        /// <summary>
        /// An absent filepath reads as the empty string rather than throwing.
        /// </summary>
        public override string ReadFilepath(string name) {
            return ReadString(name, string.Empty);
        }
    }

    private string _rootTag;
    private string _filepath;
    private XmlContentGroup _root;
    private XmlDocument _document;
    /// <summary>
    /// Groups entered with PushGroup; the top one is where TopLevel sends reader-level reads.
    /// </summary>
    private Stack<XmlContentGroup> _groupStack = new Stack<XmlContentGroup>();

    public XmlContentReader(string filepath, string rootTag)
    {
        _filepath = filepath;
        _rootTag = rootTag;
    }

    public override void Open()
    {
        _document = new XmlDocument();
        // With no resolver set, external resources such as a DTD referenced by the file are not
        // fetched during Load.
        _document.XmlResolver = null;
        _document.Load(_filepath);

        // Only a top-level element of the document is matched: with root tag "Scene", a file whose
        // root is <Level> throws here.
        XmlNode node = _document[_rootTag];
        if (node == null) {
            throw new System.ArgumentException("The root tag '" + _rootTag + "' doesn't exist!");
        }

        _root = new XmlContentGroup(this, node);
    }
    public override void Close()
    {
        // Clearing the stack makes reads made after a later Open start at the root group again.
        _document = null;
        _groupStack.Clear();
    }

    public string rootTag { get { return _rootTag; } }
    public string filepath { get { return _filepath; } }
    public XmlContentGroup rootGroup { get { return _root; } }

    /// <summary>
    /// Falls back to the root group when nothing is pushed, so reads made before any PushGroup go
    /// to the root element.
    /// </summary>
    private XmlContentGroup TopLevel { get { return _groupStack.Count == 0 ? _root : _groupStack.Peek(); } }

    /// <summary>
    /// Compares the first character with its upper-case form: "Color", "_id" and "2d" all count as
    /// capitalised, but "color" does not. An empty name throws IndexOutOfRangeException.
    /// </summary>
    public static bool IsCapitalized(string name)
    {
        string upper = name.ToUpper();
        return name[0] == upper[0];
    }

    public override ContentReader.Group PushGroup(string name)
    {
        XmlContentGroup group;
        // The first push looks name up among the document's top-level elements rather than under
        // the root group, so it normally names the root tag itself. Later pushes look under the
        // current top.
        if (_groupStack.Count == 0)
        {
            XmlNode node = _document[name];
            if (node == null) {
                throw new System.ArgumentException("Could not find group of name '" + name + "'!");
            }

            group = new XmlContentGroup(this, node);
            _groupStack.Push(group);
        }
        else
        {
            // ReadGroup throws ArgumentException when the child is missing, so in that case
            // nothing is pushed.
            group = _groupStack.Peek().ReadGroup(name) as XmlContentGroup;
            _groupStack.Push(group);
        }

        return group;
    }
    public override void PopGroup(string name)
    {
        // A pop must name the group on top of the stack; a mismatch throws and leaves the stack
        // unchanged, and popping an empty stack throws InvalidOperationException from Peek.
        if (_groupStack.Peek().name != name) {
            throw new System.ArgumentException("XmlContentReader::PushGroup/PopGroup calls are inconsistant - '" + name + "'");
        }
        _groupStack.Pop();
    }

    /// <summary>
    /// This and each reader-level read below pass their arguments unchanged to TopLevel.
    /// </summary>
    public override ContentReader.Set ReadSet(string name, string filter)
    {
        return TopLevel.ReadSet(name, filter);
    }
    public override ContentReader.Group ReadGroup(string name)
    {
        return TopLevel.ReadGroup(name);
    }
    public override bool ReadBoolean(string name, bool defaultValue)
    {
        return TopLevel.ReadBoolean(name, defaultValue);
    }
    public override float ReadFloat(string name, float defaultValue)
    {
        return TopLevel.ReadFloat(name, defaultValue);
    }
    public override int ReadInt(string name, int defaultValue)
    {
        return TopLevel.ReadInt(name, defaultValue);
    }
    public override string ReadString(string name, string defaultValue)
    {
        return TopLevel.ReadString(name, defaultValue);
    }
    public override Color ReadColor(string name, Color defaultColor)
    {
        return TopLevel.ReadColor(name, defaultColor);
    }
    public override Vector2 ReadVec2(string name, Vector2 defaultVec)
    {
        return TopLevel.ReadVec2(name, defaultVec);
    }
    public override Vector3 ReadVec3(string name, Vector3 defaultValue)
    {
        return TopLevel.ReadVec3(name, defaultValue);
    }
    public override Quaternion ReadQuaternion(string name, Quaternion defaultValue)
    {
        return TopLevel.ReadQuaternion(name, defaultValue);
    }
    public override Rect ReadRect(string name, Rect defaultRect)
    {
        return TopLevel.ReadRect(name, defaultRect);
    }
    public override string ReadFilepath(string name)
    {
        return TopLevel.ReadFilepath(name);
    }
}
