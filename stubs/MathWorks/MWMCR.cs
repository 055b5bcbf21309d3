// Stand-in for the MATLAB Compiler Runtime (MathWorks.MATLAB.NET.Utility.MWMCR, MWArray.dll and the
// runtime behind it), which can't be had here: only the members that AgilentSATA6GMatlab/SATA6GMATLAB.cs calls. It
// runs a component's function by name; the functions are C# code in this folder (SkewTest.cs)
// instead of the component's encrypted CTF archive, so the key data handed in is not used.

using System;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    /// <summary>One component instance of the runtime.</summary>
    public class MWMCR
    {
        private readonly string mComponentName;

        /// <summary>Starts the runtime for the application; there is nothing to start here.</summary>
        public static bool InitializeApplication(string[] options)
        {
            return true;
        }

        public MWMCR(string componentName, string componentRoot, byte[] publicData, byte[] sessionData,
                     string[] matlabPath, string[] classPath, string[] libPath, string[] applicationOptions,
                     string[] runtimeOptions, string preferenceDir, string[] warningState, string ctfPath,
                     bool embedded)
        {
            mComponentName = componentName;
        }

        /// <summary>Runs a function for its first output.</summary>
        public MWArray EvaluateFunction(string functionName, params MWArray[] argsIn)
        {
            return Run(functionName, 1, argsIn)[0];
        }

        /// <summary>Runs a function for its first numArgsOut outputs.</summary>
        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn)
        {
            return Run(functionName, numArgsOut, argsIn);
        }

        /// <summary>Runs a function; argsOut is replaced by a new array of its first numArgsOut outputs.</summary>
        public void EvaluateFunction(string functionName, int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
        {
            argsOut = Run(functionName, numArgsOut, argsIn);
        }

        private MWArray[] Run(string functionName, int numArgsOut, MWArray[] argsIn)
        {
            double[][] inputs = new double[argsIn.Length][];
            for (int i = 0; i < argsIn.Length; i++)
            {
                inputs[i] = ((MWNumericArray)argsIn[i]).Data;
            }

            double[] outputs;
            if (functionName == "SkewTest")
            {
                outputs = SkewTestFunction.Evaluate(inputs);
            }
            else
            {
                throw new Exception("Undefined function '" + functionName + "' in component " + mComponentName + ".");
            }

            if (numArgsOut > outputs.Length)
            {
                throw new Exception(functionName + ": too many output arguments.");
            }
            MWArray[] argsOut = new MWArray[numArgsOut];
            for (int i = 0; i < numArgsOut; i++)
            {
                argsOut[i] = (MWNumericArray)outputs[i];
            }
            return argsOut;
        }
    }
}
