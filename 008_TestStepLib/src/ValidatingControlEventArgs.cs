using System;

namespace TestStepLib
{
    /// <summary>
    /// Arguments of ValidatingControlEventHandler (Interfaces.cs). Declared here for IOManager's
    /// interfaces file; its members come with the user configurations.
    /// </summary>
    public partial class ValidatingControlEventArgs : EventArgs
    {
    }
}
