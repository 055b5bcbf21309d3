/*
 * Sends a query to an instrument session and returns the reply with NUL and newline characters
 * removed from both ends. One overload uses a 40000 timeout, and the other uses the caller's. Any
 * failure is rethrown as a plain Exception carrying the original exception's text.
 */
using System;
using AgtAppUtilClass;
namespace Agilent.Velmevio.Apps.SATA6G
{
    public class MyUtils
    {
        public MyUtils() { }

        public static string ReturnQuery(string RPICommand, Sicl IO)
        {
            string s;
            try
            {
                // The timeout is set on the caller's session and stays in effect for later calls
                // on it.
                IO.Timeout = 40000;
                s = IO.Query(RPICommand);
                // NULs are trimmed before newlines, so a reply of "1.0\n\0" becomes "1.0".
                s = s.Trim('\0');
                s = s.Trim('\n');
                return s;
            }
            catch (Exception e)
            {
                throw new Exception("There was an error while performing MyUtils. - (" + e + ")");
            }
        }

        public static string ReturnQuery(string RPICommand, Sicl IO, int Timeout)
        {
            string s;
            try
            {
                IO.Timeout = Timeout;
                s = IO.Query(RPICommand);
                s = s.Trim('\0');
                s = s.Trim('\n');
                return s;
            }
            catch (Exception e)
            {
                throw new Exception("There was an error while performing MyUtils. - (" + e + ")");
            }
        }
    }
}
