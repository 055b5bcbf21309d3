/*
 * An exception type that passes its message to Exception and adds nothing else.
 */
using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class TriggerNotFoundException : Exception
    {
        public TriggerNotFoundException(string message)
            : base(message)
        {
        }
    }
}
