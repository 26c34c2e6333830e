using System;

namespace Managers
{
    /// <summary>
    /// This class is used as a common base to all instances
    /// </summary>
    public class DataInstance
    {
        private Instrument parent;
        private int index;

        public Instrument Instrument
        {
            get { return parent; }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        /// <summary>
        /// Both values are set only here; no member of this class changes them afterwards.
        /// </summary>
        public DataInstance(Instrument ins, int i)
        {
            parent = ins;
            index = i;
        }
    }
}
