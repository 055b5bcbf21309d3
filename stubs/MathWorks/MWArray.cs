// Stand-in for the MATLAB Compiler Runtime's array types (MathWorks.MATLAB.NET.Arrays, MWArray.dll),
// which can't be had here: only the members that AgilentSATA6GMatlab/SATA6GMATLAB.cs and AgilentVelmevioAppsSATA6G
// Cust_TxDifferentialSkewTest.cs call. A numeric array is held as a plain double[].

namespace MathWorks.MATLAB.NET.Arrays
{
    /// <summary>Base of the arrays handed to and returned by a compiled MATLAB function.</summary>
    public abstract class MWArray
    {
    }

    /// <summary>A real double array (a scalar is an array of one element).</summary>
    public class MWNumericArray : MWArray
    {
        private readonly double[] mData;

        internal MWNumericArray(double[] data)
        {
            mData = data;
        }

        /// <summary>The elements, in order.</summary>
        internal double[] Data
        {
            get { return mData; }
        }

        public static explicit operator MWNumericArray(double value)
        {
            return new MWNumericArray(new double[] { value });
        }

        public static explicit operator MWNumericArray(double[] values)
        {
            return new MWNumericArray((double[])values.Clone());
        }

        /// <summary>The first (for a scalar: the only) element.</summary>
        public double ToScalarDouble()
        {
            return mData[0];
        }
    }
}
