#pragma warning disable 1591

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="QUADATO.Harness.Core.LangRes.Recipe")]
    public class DefinitionString {
        
        private bool skipEmptyField;
        
        private string valueField;
        
        public DefinitionString() {
            this.skipEmptyField = false;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SkipEmpty {
            get {
                return this.skipEmptyField;
            }
            set {
                this.skipEmptyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}

#pragma warning restore 1591

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
	using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Text;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;

    #region Class ResourceProvider

    /// <summary>
    /// Provider, ktory dokaze vytvarat language provider zo zoznamu string resencii.
    /// </summary>
    public class ResourceProvider : ILRSProvider
    {
        #region Protected fields

        /// <summary>
        /// Slovnik indexovany nazvom namespace-u, inde
        /// je ulozeny XML string s resenciami.
        /// </summary>
        private Dictionary<string, string> _nsres; 

        #endregion

        #region Public constructors

        public ResourceProvider(string[] namespaces, string[] resources)
        {
            _nsres = new Dictionary<string, string>();
            for (int i = 0; i < namespaces.Length; i++)
            {
                _nsres[namespaces[i]] = resources[i];
            }
        } 

        #endregion

        #region Public methods

        public IEnumerable<string> GetNamespaces()
        {
            return _nsres.Keys;
        }

        public IEnumerable<LRSItem> LoadNamespace(string ns, Language lng)
        {
            using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(_nsres[ns])))
            {
                return DebugProvider.LoadItemsFromXMLStream(s, lng).Values;
            }
        }

        #endregion
    }

    #endregion Class ResourceProvider

    #region Class XMLElementProvider

    //<summary>
    //Provider ktory dokaze vytvarat LanguageProvider z jedneho alebo
    //viacerych XML elementov viziet LRSFileProvider.als o pouzity format.
    //</summary>
    public class XMLElementProvider : ILRSProvider
    {
        #region Protected fields

        /// <summary>
        /// Dictionary s keyom ako nazvom namespace-u
        /// a listom spracovavanych <LRS></LRS> elementov.
        /// </summary>
        private Dictionary<string, List<XmlElement>> _elsNS = new Dictionary<string, List<XmlElement>>();

        #endregion
        #region Public constructors

        /// <summary>
        /// Konstruktor dostava XmlElement-y a vsetky ich prida.
        /// </summary>
        public XMLElementProvider(params XmlElement[] nsElements)
        {
            foreach (var nsEl in nsElements)
            {
                Add(nsEl);
            }
        }

        #endregion

        #region Public methods

        public void Add(XmlElement nsElement)
        {
            Add(nsElement.LocalName, nsElement["LRS"]);
        }

        public void Add(string ns, XmlElement lrElement)
        {
            if (!_elsNS.ContainsKey(ns))
            {
                _elsNS.Add(ns, new List<XmlElement>());
            }
            _elsNS[ns].Add(lrElement);
        }

        public IEnumerable<string> GetNamespaces()
        {
            return _elsNS.Keys;
        }

		/// <summary>
		/// Method nacita prave 1 namespace z pridanych elementov.
		/// </summary>
		public IEnumerable<LRSItem> LoadNamespace(string ns, Language lng)
        {
            Dictionary<string, LRSItem> loadedItems = new Dictionary<string, LRSItem>();

            if (_elsNS.ContainsKey(ns))
            {
                string saveToLng = LRS.LangToSymbol(lng);

                foreach (XmlElement xnsel in _elsNS[ns])
                {
                    // Comments and other non-element nodes hold no items.
                    foreach (XmlElement xel in xnsel.ChildNodes.OfType<XmlElement>())
                    {
                        string id;
                        string type;
                        DebugProvider.GetRealID(xel["ID"].InnerText, out id, out type);

                        LRSItem item;
                        if (!loadedItems.TryGetValue(id, out item))
                        {
                            item = new LRSItem(id);
                            loadedItems.Add(id, item);
                        }

                        item.SetValue(type, xel[saveToLng] == null ? string.Empty : xel[saveToLng].InnerText, true);
                    }
                }
            }

            return loadedItems.Values;
        }

        #endregion
    }

    #endregion Class XMLElementProvider

    #region Class ZipProvider

    //<summary>
    //Provider ktory dokaze vytvarat LanguageProvider zo ZIP-u viziet LRSFileProvider.als o pouzity format.
    //</summary>
    public class ZipProvider : ILRSProvider
    {
        #region Protected fields

        protected string _path;

        #endregion

        #region Public constructors

        public ZipProvider(string path)
        {
            _path = path;
        }

        #endregion

        #region Public methods

        public IEnumerable<string> GetNamespaces()
        {
            if (!File.Exists(_path))
            {
                return new string[0];
            }

            Dictionary<string, string> names = new Dictionary<string, string>();
            foreach (string name in GetFiles("*"))
            {
                string n = name.Substring(0, name.Length - 10);
                names[n] = n;
            }

            return names.Values;
        }

        public virtual IEnumerable<LRSItem> LoadNamespace(string ns, Language lng)
        {
            if (!File.Exists(_path))
            {
                return new LRSItem[0];
            }

            var name = ns + "_" + LRS.LangToSymbol(lng) + ".xml";

            using (Stream s = ReadFile(name))
            {
                return DebugProvider.LoadItemsFromXMLStream(s, lng).Values;
            }
        }

        #endregion

        #region Private methods

        private List<string> GetFiles(params string[] filters)
        {
            FileStream fs = File.OpenRead(_path);
            fs.Position = 0;
            ZipInputStream zipStream = new ZipInputStream(fs);

            var entry = zipStream.GetNextEntry();
            List<string> names = new List<string>();

            while (entry != null)
            {
                string fileName = entry.Name;

                foreach (var filter in filters)
                {
                    if (filter.Trim() == "*" || fileName.EndsWith(filter))
                    {
                        names.Add(fileName);
                    }
                }

                entry = zipStream.GetNextEntry();
            }

            zipStream.Close();

            return names;
        }

        protected Stream ReadFile(string fileName)
        {
            FileStream fs = File.OpenRead(_path);
            fs.Position = 0;
            ZipInputStream zipStream = new ZipInputStream(fs);

            ZipEntry entry = zipStream.GetNextEntry();
            MemoryStream result = new MemoryStream();

            while (entry != null)
            {
                if (string.Compare(entry.Name, fileName, true) == 0)
                {
                    break;
                }
                else
                {
                    entry = zipStream.GetNextEntry();
                }
            }

            if (entry == null)
            {
                fs.Close();
                return null;
            }

            int size = 2048;
            byte[] data = new byte[2048];
            while (true)
            {
                size = zipStream.Read(data, 0, data.Length);
                if (size > 0)
                {
                    result.Write(data, 0, size);
                }
                else
                {
                    break;
                }
            }

            result.Position = 0;
            fs.Close();

            return result;
        }

        #endregion
    }

    #endregion
}
