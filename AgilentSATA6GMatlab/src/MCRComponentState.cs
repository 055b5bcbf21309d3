/*
 * Holds the fixed settings that SATA6GMATLAB's static constructor hands to the MWMCR constructor,
 * in field order, together with the directory of the executing assembly. That constructor reads
 * them once, and only if MWMCR.InitializeApplication returns true. Each array has a matching count
 * field, but the counts are not among the arguments passed.
 */
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

namespace Agilent
{
  namespace SATA6GMatlab
  {
    public class MCRComponentState
    {
	 public static string MCC_SATA6GMatlab_name_data = "SATA6GMatlab";
	 public static string MCC_SATA6GMatlab_root_data = "";
	 public static byte[] MCC_SATA6GMatlab_public_data =
	  System.Text.Encoding.ASCII.GetBytes("MCR_PUBLIC_KEY_PLACEHOLDER");
	 public static byte[] MCC_SATA6GMatlab_session_data =
	  System.Text.Encoding.ASCII.GetBytes("MCR_SESSION_KEY_PLACEHOLDER");
	 /// <summary>
	 /// Search path entries, each either relative or starting with $TOOLBOXMATLABDIR; there are 39
	 /// of them.
	 /// </summary>
	 public static string[] MCC_SATA6GMatlab_matlabpath_data = 
	  { "SATA6GMatlab/", "toolbox/compiler/deploy/", 
	    "Skew/", 
	    "$TOOLBOXMATLABDIR/general/", 
	    "$TOOLBOXMATLABDIR/ops/", "$TOOLBOXMATLABDIR/lang/", 
	    "$TOOLBOXMATLABDIR/elmat/", "$TOOLBOXMATLABDIR/elfun/", 
	    "$TOOLBOXMATLABDIR/specfun/", "$TOOLBOXMATLABDIR/matfun/", 
	    "$TOOLBOXMATLABDIR/datafun/", "$TOOLBOXMATLABDIR/polyfun/", 
	    "$TOOLBOXMATLABDIR/funfun/", "$TOOLBOXMATLABDIR/sparfun/", 
	    "$TOOLBOXMATLABDIR/scribe/", "$TOOLBOXMATLABDIR/graph2d/", 
	    "$TOOLBOXMATLABDIR/graph3d/", "$TOOLBOXMATLABDIR/specgraph/", 
	    "$TOOLBOXMATLABDIR/graphics/", 
	    "$TOOLBOXMATLABDIR/uitools/", "$TOOLBOXMATLABDIR/strfun/", 
	    "$TOOLBOXMATLABDIR/imagesci/", "$TOOLBOXMATLABDIR/iofun/", 
	    "$TOOLBOXMATLABDIR/audiovideo/", "$TOOLBOXMATLABDIR/timefun/", 
	    "$TOOLBOXMATLABDIR/datatypes/", "$TOOLBOXMATLABDIR/verctrl/", 
	    "$TOOLBOXMATLABDIR/codetools/", "$TOOLBOXMATLABDIR/helptools/", 
	    "$TOOLBOXMATLABDIR/winfun/", 
	    "$TOOLBOXMATLABDIR/demos/", 
	    "$TOOLBOXMATLABDIR/timeseries/", "$TOOLBOXMATLABDIR/hds/", 
	    "$TOOLBOXMATLABDIR/guide/", "$TOOLBOXMATLABDIR/plottools/", 
	    "toolbox/local/", "toolbox/control/ctrlobsolete/", 
	    "toolbox/database/database/", "toolbox/compiler/" };
	 /// <summary>
	 /// Equals the length of the path array above (39), so keep it in step when entries are added
	 /// or removed.
	 /// </summary>
	 public static int MCC_SATA6GMatlab_matlabpath_data_count = 39;
	 public static string[] MCC_SATA6GMatlab_classpath_data =
	  { "java/jar/toolbox/control.jar", "java/jar/toolbox/database.jar" };
	 /// <summary>
	 /// Matches the two jar entries above.
	 /// </summary>
	 public static int MCC_SATA6GMatlab_classpath_data_count = 2;
	 public static string[] MCC_SATA6GMatlab_libpath_data = { "bin/win32/" };
	 public static int MCC_SATA6GMatlab_libpath_data_count = 1;
	 /// <summary>
	 /// This array holds one element, while its count below is zero.
	 /// </summary>
	 public static string[] MCC_SATA6GMatlab_mcr_application_options =
	{ "\0" };
	 public static int MCC_SATA6GMatlab_mcr_application_option_count = 0;
	 /// <summary>
	 /// Like the application options, this array holds one element but has a count of zero.
	 /// </summary>
	 public static string[] MCC_SATA6GMatlab_mcr_runtime_options =
	{ "\0" };
	 public static int MCC_SATA6GMatlab_mcr_runtime_option_count = 0;
	 /// <summary>
	 /// Passed unchanged to MWMCR as the preference directory name.
	 /// </summary>
	 public static string MCC_SATA6GMatlab_mcr_pref_dir = "SATA6GMatlab_B6DA9B9618EAD3E5AB517440A69E9007";
	 public static string[] MCC_SATA6GMatlab_set_warning_state =
	{ "\0" };
	 public static int MCC_SATA6GMatlab_set_warning_state_count = 0;
    }
  }
}
