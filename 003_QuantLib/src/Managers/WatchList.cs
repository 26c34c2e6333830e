namespace Managers
{
    /// <summary>
    /// This class handles the symbol lists that the user will enter
    /// </summary>
    public class WatchList
    {
        public string WatchListName { get; set; }
        public string[] SymbolNames 
        {
            get { return symbolNames; }
            // Null is replaced by an empty array, so SymbolNames never returns null.
            set
            {
                symbolNames = value;
                if (symbolNames == null)
                {
                    symbolNames = new string[0];
                }
            }
        }

        string[] symbolNames = new string[0];


    }
}
