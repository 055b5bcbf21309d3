/*
 * Exception type whose only state is the message it passes to the base Exception.
 */
using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class ATFException: Exception
    {
        public ATFException(string message)
            : base(message)
        {
        }
    }
}
