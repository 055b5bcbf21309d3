/*
 * Opens the pulse generator connection and runs a command file from the test configuration
 * directory on it, with an identification query before and after the run. Errors reported during
 * the run go to PulsegenCmdFileError, which names the caller held in the shared static
 * callerLocation. That field must therefore be set before RunCmdFile, and two overlapping calls
 * would overwrite each other's caller.
 */
using System;
using TestStepLib;
using AgtAppUtilClass;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public static class Cust_LoadPulsegen
	{
        public static void LoadToPulsegen(string caller, string fileToLoad)
        {
            try
            {
                AgtAppUtilClass.Sicl pulseGenIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");
                AgtAppUtilClass.Sicl ScopeIO = ZenriVio.Framework.FW.IO.Scope;

                callerLocation = caller;
                // The path is a plain concatenation and no separator is inserted, so fileToLoad
                // must fit directly onto the directory string.
                string pulsegenFileLocation = TestStepLib.Settings.GetInstance().GetTestConfigDir() + fileToLoad;

                pulseGenIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");
                pulseGenIO.Connect();
                pulseGenIO.Query("*IDN?");
                pulseGenIO.RunCmdFile(pulsegenFileLocation, new Sicl.ErrorCallback(PulsegenCmdFileError));
                pulseGenIO.Query("*IDN?");
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        private static void PulsegenCmdFileError(int something, string anotherthing)
        {
            AgtAppUtilClass.UserMsg.Tell("Error in Pulsegen Command File Creation in " + callerLocation, AgtAppUtilClass.UserMsg.EMsgType.Error);
        }

        static string callerLocation = "";
	}
}
