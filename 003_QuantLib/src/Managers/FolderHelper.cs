/*
 * Collects every leaf folder beneath a root by depth-first recursion. A leaf is a folder with no
 * subfolders, so a root without subfolders is returned alone.
 */
using System.Collections.Generic;
using System.IO;

namespace Managers
{
    public class FolderHelper
    {
        public static List<string> GetSymbolFolders(string root)
        {
            List<string> mappings = new List<string>();
            EnumerateFolders(root, mappings);

            return mappings;
        }

        /// <summary>
        /// Fills the shared list in place, in the order GetDirectories returns. For example,
        /// root/A/X and root/B give [root/A/X, root/B].
        /// </summary>
        private static List<string> EnumerateFolders(string path, List<string> folders)
        {
            string[] directories = Directory.GetDirectories(path);
            if (directories.Length > 0)
            {
                foreach (string directory in directories)
                {
                    EnumerateFolders(directory, folders);
                }
            }
            else
            {
                folders.Add(path);
            }

            return folders;
        }
    }
}
