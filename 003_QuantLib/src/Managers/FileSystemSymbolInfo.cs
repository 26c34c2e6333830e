/*
 * Pairs a symbol with a file system path as two settable strings.
 */
namespace Managers
{
    public class FileSystemSymbolInfo
    {
        public string Symbol { get; set; }
        public string Path { get; set; }
    }
}
