using DataAquisition.Common;
using System.IO;

namespace DataAquisition.DataDownloaders
{
    public class IOHelper
    {

        public static void CopyDirectoryAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Check if the target directory exists, if not, create it.
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it's new directory.
            foreach (string fileName in Directory.GetFiles(source.FullName))
            {
                File.Copy(fileName, Path.Combine(target.FullName, Path.GetFileName(fileName)), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyDirectoryAll(diSourceSubDir, nextTargetSubDir);
            }
        }

    }
}
