// Small working replacement for the Simple File Browser asset: its load dialog works at the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public class Filter
        {
            internal readonly string name, extension;

            public Filter(string name, string extension)
            {
                this.name = name;
                this.extension = extension;
            }
        }

        static Filter[] filters = new Filter[0];
        static Filter shown;
        static readonly Dictionary<string, string> quickLinks = new Dictionary<string, string>();

        public static bool Success;
        public static string Result;

        public static void SetFilters(bool showAllFiles, params Filter[] filters)
        {
            FileBrowser.filters = filters;
        }

        public static void SetDefaultFilter(string extension)
        {
            shown = Array.Find(filters, f => f.extension == extension);
        }

        public static bool AddQuickLink(string name, string path)
        {
            return quickLinks.TryAdd(name, path);
        }

        /// <summary>
        /// Lists the quick links, the folder's subfolders and the files that pass the default filter.
        /// A typed folder or quick link opens it, a typed file picks it, anything else is refused and
        /// asked again; an empty line or the end of input cancels.
        /// </summary>
        public static IEnumerator WaitForLoadDialog(bool folderMode, string initialPath, string title, string loadButtonText)
        {
            Success = false;
            Result = null;
            string folder = initialPath ?? Directory.GetCurrentDirectory();
            Console.WriteLine(title);
            while (true)
            {
                Console.WriteLine("Quick links: " + string.Join(", ", quickLinks.Select(l => l.Key + " (" + l.Value + ")")));
                Console.WriteLine(folder);
                foreach (string entry in Directory.GetDirectories(folder).Order())
                    Console.WriteLine("  " + Path.GetFileName(entry) + Path.DirectorySeparatorChar);
                foreach (string entry in Directory.GetFiles(folder, "*" + shown.extension).Order())
                    Console.WriteLine("  " + Path.GetFileName(entry));
                Console.WriteLine("Type a folder, a quick link or a file (" + shown.name + ") to " + loadButtonText + "; an empty line cancels:");
                string line = Console.ReadLine();
                if (string.IsNullOrEmpty(line))
                    break;
                string path = quickLinks.ContainsKey(line) ? quickLinks[line] : Path.GetFullPath(line, folder);
                if (Directory.Exists(path))
                    folder = path;
                else if (File.Exists(path))
                {
                    Success = true;
                    Result = path;
                    break;
                }
                else
                    Console.WriteLine("No such file or folder: " + line);
            }
            yield break;
        }
    }
}
