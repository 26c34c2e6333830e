/*
 * Names a sector and keeps a list of the industries under it, which callers fill.
 */
using System;
using System.Collections.Generic;

namespace ToyChart
{
    public class trvSector
    {
        private String _name;
        private List<trvIndustry> _Industries;

        public trvSector(String name)
        {
            _name = name;
            _Industries = new List<trvIndustry>();
        }
        
        public String SectorName
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Hands out the live list itself, never null, so callers add industries to it directly.
        /// </summary>
        public List<trvIndustry> Industries
        {
            get
            {
                return _Industries;
            }
        }
     }
}
