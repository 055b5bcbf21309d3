using System;
using System.Reflection;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

namespace Agilent.SATA6GMatlab
{
  /// <summary>
  /// The SATA6GMATLAB class provides a CLS compliant Interface to the MATLAB functions
  /// contained in the files:
  /// <newpara></newpara>
  /// SATA6GMatlab.m
  /// C:\Program Files\MATLAB74\toolbox\compiler\deploy\win32\_generated_SATA6GMatlab_SkewTest\SkewTest.m
  /// </summary>
  /// <remarks>
  /// @Version 0.0
  /// </remarks>
  public class SATA6GMATLAB : IDisposable
  {
    #region Constructors

    /// <summary>
    /// Runs once per application domain, before the first SATA6GMATLAB member is used, so every
    /// instance shares the one runtime created here. An exception thrown here becomes a
    /// TypeInitializationException and leaves the type unusable for the rest of the domain.
    /// </summary>
    static SATA6GMATLAB()
    { 
      Assembly assembly= Assembly.GetExecutingAssembly();

      // Location is the full file path of this assembly. Only its containing folder is handed to
      // the runtime.
      string ctfFilePath= assembly.Location;

      // Cuts off the file name and the separator before it, whichever separator the system uses.
      // Example: "C:\tools\x.dll" yields "C:\tools".
      ctfFilePath= System.IO.Path.GetDirectoryName(ctfFilePath);

      // No application options are passed to runtime initialization.
      string[] applicationOptions = new string[0];

      // mcr is only created when initialization reports success; otherwise it stays null.
      if (MWMCR.InitializeApplication(applicationOptions))
      {
        // Every component setting comes from the static fields of MCRComponentState as they stand
        // at this moment. Changes to those fields must be made before this type is first touched.
        mcr = new MWMCR(MCRComponentState.MCC_SATA6GMatlab_name_data,
                        MCRComponentState.MCC_SATA6GMatlab_root_data,
                        MCRComponentState.MCC_SATA6GMatlab_public_data,
                        MCRComponentState.MCC_SATA6GMatlab_session_data,
                        MCRComponentState.MCC_SATA6GMatlab_matlabpath_data,
                        MCRComponentState.MCC_SATA6GMatlab_classpath_data,
                        MCRComponentState.MCC_SATA6GMatlab_libpath_data,
                        MCRComponentState.MCC_SATA6GMatlab_mcr_application_options,
                        MCRComponentState.MCC_SATA6GMatlab_mcr_runtime_options,
                        MCRComponentState.MCC_SATA6GMatlab_mcr_pref_dir,
                        MCRComponentState.MCC_SATA6GMatlab_set_warning_state,
                        ctfFilePath, true);
      }
    }


    /// <summary>
    /// Constructs a new instance of the SATA6GMATLAB class.
    /// </summary>
    public SATA6GMATLAB()
    {
        
    }


    #endregion Constructors

    #region Finalize

    /// <summary>
    /// Class destructor called by the CLR garbage collector.
    /// </summary>
    ~SATA6GMATLAB()
    {
      // Finalizer path: disposing is false, so no other managed objects may be touched from here.
      Dispose(false);
    }

    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
        // Dispose(true) runs first, and SuppressFinalize then keeps the finalizer from running a
        // second pass.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Internal dispose function
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // The flag makes repeated Dispose calls no-ops. The runtime is static and shared by all
      // instances, and it is not released when one instance is disposed.
      if (!disposed)
      {
        disposed= true;
      } 
    }

    #endregion Finalize

    #region Methods
    
    /// <summary>
    /// Provides a single output, 0-input Objectinterface to the SkewTest M-function.
    /// </summary>
    /// <remarks>
    /// MATLAB Compiler generated Object interface function for:<newpara></newpara>
    /// function [xPlusIsi, xMinusIsi, TimestepPlus, TimestepMinus] = SkewTest(   )<newpara></newpara>
    /// *
    /// SkewTest.m<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray SkewTest()
    {
      
            // The single-output overloads return only the first output of SkewTest, xPlusIsi. Use
            // a numArgsOut overload to get the other three.
            return mcr.EvaluateFunction("SkewTest");
        }
    /// <summary>
    /// Provides a single output, 1-input Objectinterface to the SkewTest M-function.
    /// </summary>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    ///
    /// <remarks>
    /// MATLAB Compiler generated Object interface function for:<newpara></newpara>
    /// function [xPlusIsi, xMinusIsi, TimestepPlus, TimestepMinus] = SkewTest( TxP )<newpara></newpara>
    /// *
    /// SkewTest.m<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray SkewTest(MWArray TxP)
    {
      
            // Trailing arguments left out by the shorter overloads are not sent, so the function
            // receives fewer inputs. Arguments are positional: TxP, TxN, TxPTime, TxNTime,
            // SinglePulse.
            return mcr.EvaluateFunction("SkewTest", TxP);
        }
    /// <summary>
    /// Provides a single output, 2-input Objectinterface to the SkewTest M-function.
    /// </summary>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    ///
    /// <remarks>
    /// MATLAB Compiler generated Object interface function for:<newpara></newpara>
    /// function [xPlusIsi, xMinusIsi, TimestepPlus, TimestepMinus] = SkewTest( TxP, TxN )<newpara></newpara>
    /// *
    /// SkewTest.m<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray SkewTest(MWArray TxP, MWArray TxN)
    {
      
            return mcr.EvaluateFunction("SkewTest", TxP, TxN);
        }
    /// <summary>
    /// Provides a single output, 3-input Objectinterface to the SkewTest M-function.
    /// </summary>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    /// <param name="TxPTime">An MWArray containing the third input argument.</param>
    ///
    /// <remarks>
    /// MATLAB Compiler generated Object interface function for:<newpara></newpara>
    /// function [xPlusIsi, xMinusIsi, TimestepPlus, TimestepMinus] = SkewTest( TxP, TxN,
    /// TxPTime )<newpara></newpara>
    /// *
    /// SkewTest.m<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray SkewTest(MWArray TxP, MWArray TxN, 
                            MWArray TxPTime)
    {
      
            return mcr.EvaluateFunction("SkewTest", TxP, TxN, TxPTime);
        }
    /// <summary>
    /// Provides a single output, 4-input Objectinterface to the SkewTest M-function.
    /// </summary>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    /// <param name="TxPTime">An MWArray containing the third input argument.</param>
    /// <param name="TxNTime">An MWArray containing the fourth input argument.</param>
    ///
    /// <remarks>
    /// MATLAB Compiler generated Object interface function for:<newpara></newpara>
    /// function [xPlusIsi, xMinusIsi, TimestepPlus, TimestepMinus] = SkewTest( TxP, TxN,
    /// TxPTime, TxNTime )<newpara></newpara>
    /// *
    /// SkewTest.m<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray SkewTest(MWArray TxP, MWArray TxN, 
                            MWArray TxPTime, MWArray TxNTime)
    {
      
            return mcr.EvaluateFunction("SkewTest", TxP, TxN, TxPTime, TxNTime);
        }
    /// <summary>
    /// Provides a single output, 5-input Objectinterface to the SkewTest M-function.
    /// </summary>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    /// <param name="TxPTime">An MWArray containing the third input argument.</param>
    /// <param name="TxNTime">An MWArray containing the fourth input argument.</param>
    /// <param name="SinglePulse">An MWArray containing the fifth input argument.</param>
    ///
    /// <remarks>
    /// MATLAB Compiler generated Object interface function for:<newpara></newpara>
    /// function [xPlusIsi, xMinusIsi, TimestepPlus, TimestepMinus] = SkewTest( TxP, TxN,
    /// TxPTime, TxNTime, SinglePulse )<newpara></newpara>
    /// *
    /// SkewTest.m<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray SkewTest(MWArray TxP, MWArray TxN, 
                            MWArray TxPTime, MWArray TxNTime, 
                            MWArray SinglePulse)
    {
      
            return mcr.EvaluateFunction("SkewTest", TxP, TxN, TxPTime, TxNTime, SinglePulse);
        }
    /// <summary>
    /// Provides the standard 0-input Object interface to the SkewTest M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>MWArray array of length varargout containing the output arguments.</returns>
    ///
    public MWArray[] SkewTest(int numArgsOut)
    {
      
            // numArgsOut sets how many outputs come back, in the order xPlusIsi, xMinusIsi,
            // TimestepPlus, TimestepMinus. The signature declares four outputs.
            return mcr.EvaluateFunction(numArgsOut, "SkewTest");
        }
    /// <summary>
    /// Provides the standard 1-input Object interface to the SkewTest M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    ///
    /// <returns>MWArray array of length varargout containing the output arguments.</returns>
    ///
    public MWArray[] SkewTest(int numArgsOut, MWArray TxP)
    {
      
            return mcr.EvaluateFunction(numArgsOut, "SkewTest", TxP);
        }
    /// <summary>
    /// Provides the standard 2-input Object interface to the SkewTest M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    ///
    /// <returns>MWArray array of length varargout containing the output arguments.</returns>
    ///
    public MWArray[] SkewTest(int numArgsOut, MWArray TxP, 
                              MWArray TxN)
    {
      
            return mcr.EvaluateFunction(numArgsOut, "SkewTest", TxP, TxN);
        }
    /// <summary>
    /// Provides the standard 3-input Object interface to the SkewTest M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    /// <param name="TxPTime">An MWArray containing the third input argument.</param>
    ///
    /// <returns>MWArray array of length varargout containing the output arguments.</returns>
    ///
    public MWArray[] SkewTest(int numArgsOut, MWArray TxP, 
                              MWArray TxN, MWArray TxPTime)
    {
      
            return mcr.EvaluateFunction(numArgsOut, "SkewTest", TxP, TxN, TxPTime);
        }
    /// <summary>
    /// Provides the standard 4-input Object interface to the SkewTest M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    /// <param name="TxPTime">An MWArray containing the third input argument.</param>
    /// <param name="TxNTime">An MWArray containing the fourth input argument.</param>
    ///
    /// <returns>MWArray array of length varargout containing the output arguments.</returns>
    ///
    public MWArray[] SkewTest(int numArgsOut, MWArray TxP, 
                              MWArray TxN, MWArray TxPTime, 
                              MWArray TxNTime)
    {
      
            return mcr.EvaluateFunction(numArgsOut, "SkewTest", TxP, TxN, TxPTime, TxNTime);
        }
    /// <summary>
    /// Provides the standard 5-input Object interface to the SkewTest M-function.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="TxP">An MWArray containing the first input argument.</param>
    /// <param name="TxN">An MWArray containing the second input argument.</param>
    /// <param name="TxPTime">An MWArray containing the third input argument.</param>
    /// <param name="TxNTime">An MWArray containing the fourth input argument.</param>
    /// <param name="SinglePulse">An MWArray containing the fifth input argument.</param>
    ///
    /// <returns>MWArray array of length varargout containing the output arguments.</returns>
    ///
    public MWArray[] SkewTest(int numArgsOut, MWArray TxP, 
                              MWArray TxN, MWArray TxPTime, 
                              MWArray TxNTime, MWArray SinglePulse)
    {
      
            return mcr.EvaluateFunction(numArgsOut, "SkewTest", TxP, TxN, TxPTime, TxNTime, 
                                        SinglePulse);
        }
    /// <summary>
    /// Provides an interface for the SkewTest function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name= "argsOut">Array of MWArray output arguments.</param>
    /// <param name= "argsIn">Array of MWArray input arguments.</param>
    ///
    /// <remarks>
    /// This method will allocate and return by reference the output argument
    /// array.<newpara></newpara>
    /// M-Documentation:<newpara></newpara>
    /// Version 0.0<newpara></newpara>
    /// </remarks>
    ///
    public void SkewTest(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      
            // argsOut is replaced by an array allocated by this call, so any array passed in is
            // not filled in place. argsIn is passed in positional order.
            mcr.EvaluateFunction("SkewTest", numArgsOut, ref argsOut, argsIn);
        }




    #endregion Methods

    #region Private Data
    
    /// <summary>
    /// Shared by every instance and assigned only in the static constructor. It stays null when
    /// initialization does not succeed.
    /// </summary>
    private static MWMCR mcr = null;

    private bool disposed = false;
    #endregion Private Data




  }
}
