namespace QUADATO.Harness.Common.Persistence.Serialization.Formaters
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using QUADATO.Harness.Common.Persistence.Reflection;

    /// <summary>
    /// Base of the XML formatters: owns the reader and writer and leaves the reading and writing
    /// of each value to the derived formatter. Output is indented and input keeps whitespace, so a
    /// reader that steps one node past an element lands on whitespace, not on the next element.
    /// </summary>
    public abstract class XmlFormatter : IFormatter
    {
        protected XmlReader xr;
        protected XmlWriter xw;
        protected ClassSerializationInfoCollection classDefs;
        protected string defaultListKeyAttrib = "listKey";

        /// <summary>
        /// The object whose members are being written.
        /// </summary>
        protected object PreviousLevelObject;

        public XmlFormatter()
        {
            classDefs = ClassSerializationInfoCollection.Instance;
        }

        #region IFormatter Partial Implementation

        /// <summary>
        /// Binder, Context and SurrogateSelector are not used, as in BinFormatter.
        /// </summary>
        public SerializationBinder Binder
        { get { return null; } set { ; } }

        public StreamingContext Context
        { get { return new StreamingContext(); } set { ; } }

        public ISurrogateSelector SurrogateSelector
        { get { return null; } set { ; } }

        #endregion

        /// <summary>
        /// Leaves the stream open.
        /// </summary>
        public object Deserialize(Stream stream)
        {
            using (xr = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
            {
                return GetObject(null);
            }
        }

        public void Serialize(Stream stream, object graph)
        {
            using (xw = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                SaveObject(null, graph);
            }
        }

        /// <summary>
        /// Moves to the next element, attribute, text or end element, past whitespace, comments
        /// and the declaration; with acceptCurrent, stays on the current node if it is one of
        /// those. Returns None at the end of the document.
        /// </summary>
        protected XmlNodeType ReadToData(bool acceptCurrent)
        {
            if (acceptCurrent && IsData(xr.NodeType))
            {
                return xr.NodeType;
            }
            while (xr.Read())
            {
                if (IsData(xr.NodeType))
                {
                    return xr.NodeType;
                }
            }
            return XmlNodeType.None;
        }

        private static bool IsData(XmlNodeType nodeType)
        {
            return nodeType == XmlNodeType.Element || nodeType == XmlNodeType.Attribute || nodeType == XmlNodeType.Text
                || nodeType == XmlNodeType.CDATA || nodeType == XmlNodeType.EndElement;
        }

        protected abstract object GetObject(ClassSerializationInfo parentInfo, out string name, out string keyID);

        protected object GetObject(ClassSerializationInfo parentInfo)
        {
            return GetObject(parentInfo, out _, out _);
        }

        protected abstract void SaveObject(MemberSerializationInfo info, object obj, bool isAttribOverride, string nameOverride, object listKeyValue);

        protected void SaveObject(MemberSerializationInfo info, object obj)
        {
            SaveObject(info, obj, false, null, null);
        }
    }
}
