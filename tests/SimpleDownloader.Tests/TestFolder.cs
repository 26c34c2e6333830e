/*
 * Gives each test its own uniquely named folder under the temp folder, writes text files at
 * relative paths inside it, and deletes the whole tree on Dispose; the assembly attribute turns
 * off parallel test runs.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleDownloader.Tests
{
    /// <summary>
    /// A new empty folder under the temp folder, deleted with the test.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        public TestFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string Write(string relativePath, string text)
        {
            string file = System.IO.Path.Combine(Path, relativePath);
            // Any subfolders named in relativePath are created first.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // An IOException during cleanup, such as from a file still open, is ignored so the
            // test itself does not fail.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
