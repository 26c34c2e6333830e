/*
 * Wraps an industry name given at construction, which stays settable afterwards.
 */
using System;

namespace ToyChart
{
    public class trvIndustry
    {
        public trvIndustry(String name)
        {
            this.IndustryName = name;
        }

        public String IndustryName { get; set; }
    }
}
