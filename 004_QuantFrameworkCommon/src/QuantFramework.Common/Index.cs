/*
 * Holds an index's symbol and name as a plain mutable pair. Either constructor or the properties
 * can set them, and the properties do no checks.
 */
namespace QuantFramework.Common
{
    public class Index
    {
        string indexSymbol;
        string indexName;

        public string IndexSymbol
        {
            get
            {
                return indexSymbol;
            }
            set
            {
                indexSymbol = value;
            }
        }

        public string IndexName
        {
            get
            {
                return indexName;
            }
            set
            {
                indexName = value;
            }
        }

        /// <summary>
        /// Leaves both values null until the setters are called.
        /// </summary>
        public Index()
        {
        }

        public Index(string indexSymbol, string indexName)
        {
            this.indexSymbol = indexSymbol;
            this.indexName = indexName;
        }
    }
}
