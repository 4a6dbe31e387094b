/*
 * Reads and writes language resource XML files kept next to the source tree. The constructor
 * climbs up from a root directory, collects every XML file found in LRS folders and maps its file
 * name without extension to its path; that map is the namespace list. LoadNamespace parses one
 * namespace file for one language into LRSItem objects, splitting each stored ID with GetRealID
 * into an item ID and a property path. Save works the other way: for the current language's
 * namespaces it rewrites each file, pulling every language's value for each ID and property from
 * the nested dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    public class DebugProvider : ILRSProvider
    {
        /// <summary>
        /// Maps a namespace name (file name without extension) to its full XML path; a later file
        /// with the same name replaces an earlier one.
        /// </summary>
        private Dictionary<String, String> _nsfiles;
        private String _path;
        /// <summary>
        /// The solution directory's own LRS folder, where Save creates files for namespaces that
        /// have no file on disk yet.
        /// </summary>
        private String _solpath;

        public DebugProvider()
            : this(Application.StartupPath)
        { }

        public DebugProvider(String rootpath)
        {
            // Get the solution path
            _path = rootpath;
            // Each GetDirectoryName call drops one trailing component, so with a level of 3 the
            // path /sol/App/bin/Debug becomes /sol.
            for (Int32 i = 0; i < LRS.SolutionDirLevel; i++)
                _path = Path.GetDirectoryName(_path);
            _solpath = Path.Combine(_path, "LRS");

            // Puts all available files to a dictionary
            _nsfiles = new Dictionary<String, String>();

            foreach (String dir in Directory.GetDirectories(_path))
            {
                String fulldir = dir == _solpath ? dir : Path.Combine(dir, "LRS");
                if (Directory.Exists(fulldir))
                    foreach (String fn in Directory.GetFiles(fulldir, "*.xml"))
                        _nsfiles[Path.GetFileNameWithoutExtension(fn)] = fn;
            }
        }

        // Gets all Namespaces
        public IEnumerable<string> GetNamespaces()
        {
            return _nsfiles.Keys;
        }

        public IEnumerable<LRSItem> LoadNamespace(string ns, Language lng)
        {
            try
            {
                // An unknown namespace raises KeyNotFoundException on this lookup, and that, like
                // any parse error, is logged and turns into an empty result instead of reaching
                // the caller.
                using (Stream f = File.OpenRead(_nsfiles[ns]))
                    return LoadItemsFromXMLStream(f, lng).Values;
            }
            catch (System.Exception ex)
            {
                Log.Write("LRS ERROR: {0}", ns);
                Log.WriteException(ex, true);
                return System.Linq.Enumerable.Empty<LRSItem>();
            }
        }

        internal static Dictionary<String, LRSItem> LoadItemsFromXMLStream(Stream f, Language lng)
        {
            Dictionary<String, LRSItem> res = new Dictionary<String, LRSItem>();
            LoadItemsFromXMLStream(f, lng, res);
            return res;
        }

        internal static void LoadItemsFromXMLStream(Stream f, Language lng, Dictionary<String, LRSItem> res)
        {

            LRSet DS = new LRSet();
            LRSItem item;
            String id, prop;

            try
            {
                // If reading fails, the per-column errors recorded on the rows are logged first
                // and the exception is then rethrown.
                DS.ReadXml(f, XmlReadMode.InferSchema);
            }
            catch (System.Exception)
            {
                foreach (DataTable table in DS.Tables)
                    foreach (DataRow row in table.GetErrors())
                        foreach (DataColumn col in row.GetColumnsInError())
                            Log.Write("{0}: {1}", col.ColumnName, row.GetColumnError(col));

                throw;
            }

            if (DS.Tables.Count == 0)
                return;

            foreach (LRSet.itemRow row in DS.item)
            {
                // Gets the DefinitionID (Mandant specific) and its Path
                GetRealID(row.ID, out id, out prop);

                // Finds, Created or Gets ID
                if (!res.TryGetValue(id, out item))
                {
                    // Let's add it.
                    item = new LRSItem(id);
                    // Rows that share an item ID end up in one LRSItem: a row without a property
                    // part fills its primary value, and a row with one fills that property.
                    res.Add(id, item);
                }
                // The column is picked by the Language value's integer, so the dataset's column
                // order has to match the enum order. A missing element is DBNull, whose ToString
                // gives an empty string. Because overwrite is true, a later row with the same ID
                // and property replaces an earlier one.
                item.SetValue(prop, row[(int)lng].ToString(), true);
            }
            DS.Dispose();
        }

        /// <summary>
        /// Splits at the first LRS.PROPERTY_DELIM: text before it is the item ID and text after it
        /// is the property path. Without a delimiter the whole string is the ID and prop stays
        /// null, which LRSItem treats as the primary value.
        /// </summary>
        internal static void GetRealID(String id, out String rid, out String prop)
        {
            rid = prop = null;

            Int32 i = id.IndexOf(LRS.PROPERTY_DELIM);
            if (i == -1)
            {
                rid = id;
                return;
            }

            rid = id.Substring(0, i);
            prop = id.Substring(i + 1);
        }

        /// <summary>
        /// items is keyed by language, then by namespace name. Only the current language's
        /// dictionary decides which namespaces and IDs are written, but each element gathers the
        /// values of every language. A namespace already mapped to a file is written back to that
        /// file; any other namespace gets a new file in the solution LRS folder.
        /// </summary>
        internal void Save(Dictionary<Language, Dictionary<String, LRSNamespaceItem>> items)
        {
            if (!Directory.Exists(_solpath))
                Directory.CreateDirectory(_solpath);

            XmlWriter writer;
            XmlWriterSettings settings;
            settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            Dictionary<String, LRSNamespaceItem> namespaceItems = items[Singleton<LRS>.Instance.Language];   // only be debug, so you save only one language
            if (namespaceItems == null)
                return;

            // Foreach namespace save it
            foreach (KeyValuePair<String, LRSNamespaceItem> namespaceItem in namespaceItems)
            {
                if (namespaceItem.Value.Count == 0) continue;   // nothing to do

                // Namespace filename
                String filename;
                if (!_nsfiles.TryGetValue(namespaceItem.Key, out filename))
                    filename = Path.Combine(_solpath, namespaceItem.Key + ".xml");

                // Tests the path
                try
                {
                    // A file that cannot be created or opened for writing is skipped without
                    // logging, and the next namespace is tried.
                    writer = XmlWriter.Create(filename, settings);
                }
                catch (System.Exception)
                {
                    continue;
                }

                writer.WriteStartDocument();

                // root element
                writer.WriteStartElement("LRS");

                // For every ID
                foreach (LRSItem lr in namespaceItem.Value.Values)
                {
                    string value;
                    // Primary value is empty
                    if (!TestEmpty(lr.ID, namespaceItem.Key, null, items))
                    {
                        writer.WriteStartElement("item");
                        writer.WriteElementString("ID", lr.ID);
                        foreach (Language l in Enum.GetValues(typeof(Language)))
                        {
                            value = GetValueAt(l, namespaceItem.Key, lr.ID, null, items);
                            // Languages with an empty value are left out, and so is the enum's
                            // default value, which never gets an element.
                            if (l != default(Language) && !String.IsNullOrEmpty(value))
                                writer.WriteElementString(LRS.LangToSymbol(l), value);
                        }

                        writer.WriteEndElement();
                    }

                    // For every variant
                    if (lr.Properties != null)
                    {
                        // Property names come from the current language's item. Each one becomes
                        // its own item element whose ID joins the item ID and the property with
                        // the delimiter, which is the form GetRealID splits when loading.
                        foreach (string prop in lr.Properties)
                        {
                            // Checks if there is any real data here
                            if (
                                TestEmpty(lr.ID, namespaceItem.Key, prop, items))
                                continue;

                            // Write an element
                            writer.WriteStartElement("item");
                            writer.WriteElementString("ID", lr.ID + LRS.PROPERTY_DELIM + prop);
                            foreach (Language l in Enum.GetValues(typeof(Language)))
                            {
                                value = GetValueAt(l, namespaceItem.Key, lr.ID, prop, items);
                                if (l != default(Language) && !String.IsNullOrEmpty(value))
                                    writer.WriteElementString(LRS.LangToSymbol(l), value);
                            }
                            writer.WriteEndElement();
                        }
                    }
                }
                writer.WriteEndElement();
                writer.Close();
                writer = null;
            }
        }

        /// <summary>
        /// Returns true unless at least one language holds a non-empty value for this namespace, ID
        /// and property; a null property checks the primary value.
        /// </summary>
        private bool TestEmpty(String liID,
                                        String kvKey,
                                        String prop,
                                        Dictionary<Language, Dictionary<String, LRSNamespaceItem>> items)
        {
            bool retval = true;
            foreach (Language lng in items.Keys)
                if (items[lng].ContainsKey(kvKey))
                    if (items[lng][kvKey].ContainsKey(liID))
                        if (!items[lng][kvKey][liID].IsEmpty(prop))
                        {
                            retval = false;
                            break;
                        }
            return retval;
        }
        /// <summary>
        /// Returns an empty string rather than null when the language, namespace, ID or value is
        /// missing, so callers need only one emptiness test.
        /// </summary>
        private String GetValueAt(Language lng, String ns, String id, String property, Dictionary<Language, Dictionary<String, LRSNamespaceItem>> items)
        {
            // Language
            if (!items.ContainsKey(lng))
                return "";

            // Namespace
            if (!items[lng].ContainsKey(ns))
                return "";

            // Item
            if (!items[lng][ns].ContainsKey(id))
                return "";

            // Value
            string retval = items[lng][ns][id].GetValue(property);

            return retval == null ? "" : retval;
        }
    }
}
