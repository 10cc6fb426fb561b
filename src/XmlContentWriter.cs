/*
 * Builds an XML document in memory and saves it with the given XmlWriterSettings. The constructor
 * creates the root element. BeginSet and BeginGroup push a new detached element, value writes go
 * to the innermost pushed element or to the root, and the matching End call pops that element and
 * appends it to the element below it or to the root. Values with capitalised names become child
 * elements and others become attributes, which is the layout XmlContentReader reads back. Nothing
 * reaches disk until Close or WriteTo is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class XmlContentWriter : ContentWriter {

    public enum Datatype {
        Set,
        Group
    }

    /// <summary>
    /// Stack entry that pairs a created element with whether it was opened as a set or as a group.
    /// </summary>
    public class XmlContentData {
        private XmlNode _node;
        private Datatype _dataType;

        public XmlContentData(XmlNode node, Datatype type)
        {
            _node = node;
            _dataType = type;
        }

        public string name { get { return _node.Name; } }
        public XmlNode node { get { return _node; } }
        public Datatype datatype { get { return _dataType; } }
    }

    private XmlDocument _document = new XmlDocument();
    private XmlNode _rootNode;
    private XmlWriterSettings _settings;
    /// <summary>
    /// Open elements, innermost on top; each one is attached to its parent only when it is ended.
    /// </summary>
    private Stack<XmlContentData> _nodeStack = new Stack<XmlContentData>();

    public XmlContentWriter(string filepath, string root, XmlWriterSettings settings) : base(filepath)
    {
        _rootNode = _document.CreateElement(root);
        _document.AppendChild(_rootNode);

        _settings = settings;
    }

    /// <summary>
    /// Target of value writes: the innermost open element, or the root when nothing is open.
    /// </summary>
    private XmlNode Current
    {
        get { return _nodeStack.Count > 0 ? _nodeStack.Peek().node : _rootNode; }
    }

    /// <summary>
    /// Open has no work to do because the document and its root exist from construction.
    /// </summary>
    public override void Open() { }
    public override void Close()
    {
        // Close saves to the path given at construction and may be called more than once; each
        // call rewrites the same file. The writer is closed even if WriteTo throws.
        using (XmlWriter writer = XmlWriter.Create(Filepath, _settings)) {
            _document.WriteTo(writer);
        }
    }


    /// <summary>
    /// Saves the current document to another path with the same settings; Filepath is left
    /// unchanged and writing can continue afterwards.
    /// </summary>
    public void WriteTo(string filename)
    {
        using (XmlWriter writer = XmlWriter.Create(filename, _settings)) {
            _document.WriteTo(writer);
        }
    }

    public override void BeginSet(string name)
    {
        // The element stays detached until EndSet, so a set that is begun but never ended is
        // absent from the saved output.
        XmlNode node = _document.CreateElement(name);
        XmlContentData data = new XmlContentData(node, Datatype.Set);

        _nodeStack.Push(data);
    }
    public override void EndSet(string name)
    {
        // Begin and End calls must nest. A name mismatch throws before anything is popped, and an
        // End call with nothing open throws InvalidOperationException from Peek.
        if (_nodeStack.Peek().name != name) {
            throw new System.ArgumentException("XmlContentWriter::EndSet inconsistant Begin/End calls - '" + name + "'");
        }

        XmlContentData data = _nodeStack.Pop();
        // Sibling order follows the End calls: if A is begun, then B is begun and ended, then A is
        // ended, B sits inside A, after any values written to A before B was ended.
        if (_nodeStack.Count == 0) {
            _rootNode.AppendChild(data.node);
        } else {
            _nodeStack.Peek().node.AppendChild(data.node);
        }
    }

    /// <summary>
    /// Same as BeginSet except that the entry is tagged Group; EndGroup attaches it exactly as
    /// EndSet does.
    /// </summary>
    public override void BeginGroup(string name)
    {
        XmlNode node = _document.CreateElement(name);
        XmlContentData data = new XmlContentData(node, Datatype.Group);

        _nodeStack.Push(data);
    }
    public override void EndGroup(string name)
    {
        if (_nodeStack.Peek().name != name) {
            throw new System.ArgumentException("XmlContentWriter::EndSet inconsistant Begin/End calls - '" + name + "'");
        }

        XmlContentData data = _nodeStack.Pop();
        if (_nodeStack.Count == 0) {
            _rootNode.AppendChild(data.node);
        } else {
            _nodeStack.Peek().node.AppendChild(data.node);
        }
    }

    /// <summary>
    /// Uses the same rule as XmlContentReader.IsCapitalized, which keeps writer and reader in
    /// agreement on element versus attribute; an empty name throws.
    /// </summary>
    private bool IsCapitalized(string name)
    {
        string upper = name.ToUpper();
        return name[0] == upper[0];
    }

    public override void WriteBoolean(string name, bool value)
    {
        if (! IsCapitalized(name))
        {
            // Appending an attribute whose name already exists on the element replaces the old
            // one, whereas a capitalised name adds a new element each time, and the reader returns
            // only the first.
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteFloat(string name, float value)
    {
        if (! IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteInt(string name, int value)
    {
        if (! IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteString(string name, string value)
    {
        if (! IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteColor(string name, Color color)
    {
        if (!IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, color));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, color));
        }
    }
    public override void WriteVec2(string name, Vector2 value)
    {
        if (!IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteVec3(string name, Vector3 value)
    {
        if (!IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteQuaternion(string name, Quaternion value)
    {
        if (!IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    public override void WriteRect(string name, Rect value)
    {
        if (!IsCapitalized(name))
        {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, value));
        }
        else
        {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, value));
        }
    }
    /// <summary>
    /// Stored as a plain string, matching how XmlContentReader.ReadFilepath reads it back.
    /// </summary>
    public override void WriteFilepath(string name, string filepath)
    {
        if (!IsCapitalized(name)) {
            Current.Attributes.Append(XmlHelper.CreateAttribute(_document, name, filepath));
        } else {
            Current.AppendChild(XmlHelper.CreateElement(_document, name, filepath));
        }
    }
}
