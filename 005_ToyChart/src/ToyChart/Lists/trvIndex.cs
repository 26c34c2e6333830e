/*
 * Carries one index name as a settable string property, nothing more.
 */
using System;

namespace ToyChart
{
    public class trvIndex
    {
        public String IndexName { get; set; }
    }
}
