/*
 * Returns a new two-element array holding 1 and 2, whatever the timestamp.
 */
using System;

namespace ToyChart
{
    class TAIndicatorT
    {
        public double[] getValues(DateTime timeStamp)
        {
            double[] v=new double[2];
            
            v[0]=1;
            v[1]=2;

            return v;
        }
    }
}
