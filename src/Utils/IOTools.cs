/*
 * Static helpers for paths, directories and file listings. Several directory properties build a
 * path under the temp, Documents or AppData folder from the Windows Forms company and product
 * names, and create the folder if it is missing. HpdDllsPath and PersonalDirectory cache their
 * path in a static field, while WorkingDir and UserDirectory rebuild it on each read. Build joins
 * path parts with the platform separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Utils
{
    public static class IOTools
    {
        public const string ArchExtension = ".zip";

        private static string _startupPath;
        private static string _personalDir;

        static IOTools()
        {
        }

        /// <summary>
        /// Throws ArgumentException when the path is not an existing file. A directory also throws,
        /// because File.Exists is false for directories.
        /// </summary>
        public static DateTime GetLastModifiedDate(string path)
        {
            if (!Exists(path))
                throw new ArgumentException("path is not an existing file");

            return File.GetLastWriteTime(path);
        }

        /// <summary>
        /// Does nothing when the folder exists. Directory.CreateDirectory also creates any missing
        /// parent folders.
        /// </summary>
        public static void CreateDirectory(string path)
        { 
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// should return the directory where Harness was started (hpdDlls)
        /// </summary>
        public static string HpdDllsPath
        {
            get
            {
                if (_startupPath == null)
                {
                    // Filled on first read with the folder of the assembly that contains IOTools.
                    _startupPath = GetDir(Assembly.GetExecutingAssembly().Location);
                }
                return _startupPath;
            }
        }

        public static string WorkingDir
        {
            get
            {
                var d = Build(Path.GetTempPath(), Application.CompanyName);
                if (!DirExists(d))           
                    CreateDirectory(d);
                return d;          
            }
        }

        public static string PersonalDirectory
        {
            get
            {
                // The path is cached once, but the existence check runs on every read, so a
                // deleted folder is created again.
                if (_personalDir == null)
                    _personalDir = Build(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Application.CompanyName, Application.ProductName);
                if (!DirExists(_personalDir))
                    CreateDirectory(_personalDir);
                return _personalDir;
            }
        }

        public static string UserDirectory
        {
            get
            {
                var d = Build(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.CompanyName, Application.ProductName);
                if (!DirExists(d))
                    CreateDirectory(d);
                return d;
            }
        }
        
        public static string GetDir(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// http://stackoverflow.com/questions/383239/getting-the-parent-directory-of-a-directory-in-c-sharp
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetDirParent(string path)
        {
            if (path == null)
                return null;
            // Get the index of the last directory separator. 
            int index = path.LastIndexOf(Path.DirectorySeparatorChar);
            // If the string contains a "\" or ":" character, remove the last "\" 
            // in the path. 
            if (index >= 2)
                path = path.Substring(0, index);
            // For example, "C:\a\b" is cut to "C:\a", while "C:\a" is cut to "C:" and gets its
            // separator back as "C:\", so a drive root stays a valid path.
            if (path.EndsWith(":"))
                path = path + Path.DirectorySeparatorChar;
            return path;
        }

        public static string GetFile(string path)
        {
            return Path.GetFileName(path);
        }

        public static string GetExtension(string path)
        {
            // Removes every dot, so "a.tar.gz" gives "gz" and a name with no extension gives an
            // empty string. A null path makes Replace throw.
            return Path.GetExtension(path).Replace(".", "");
        }

        public static string GetExtensionSafe(string path)
        {
            // Any exception, including one caused by a null path, gives an empty string.
            try
            {
                return GetExtension(path);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string GetFileWE(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public static string[] GetDirFiles(string path, string filter, bool recurse)
        {
            if (Directory.Exists(path))
                return Directory.GetFiles(path,filter, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly); 
            return new string[0]; 
        }

        public static string[] GetDirFiles(string path, IEnumerable<string> filters, bool recurse)
        {
            var files = new List<string>();

            // Results are concatenated in filter order, so a file that matches several filters
            // appears once per filter.
            if (Directory.Exists(path))
                foreach (var filter in filters)
                    files.AddRange(Directory.GetFiles(path, filter, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));

            return files.ToArray();
        }

        public static bool Exists(string filepath)
        {
            return File.Exists(filepath); 
        }

        public static bool DirExists(string dir)
        {
            return Directory.Exists(dir);
        }
        
        /// <summary>
        /// Adds a separator after each item except the last, unless the item already ends with one.
        /// For example, ("C:\a", "b", "c.dll") and ("C:\a\", "b", "c.dll") both give
        /// "C:\a\b\c.dll". An empty last item leaves a trailing separator. A null item before the
        /// last one throws.
        /// </summary>
        public static string Build(params string[] items)
        {
            StringBuilder path = new StringBuilder();
            for (int i = 0; i < items.Length; i++)
            {
                path.Append(items[i]);
                if (i != items.Length - 1 && !items[i].EndsWith(Path.DirectorySeparatorChar.ToString()))
                    path.Append(Path.DirectorySeparatorChar);
            }
            return path.ToString();
        }
    }
}
