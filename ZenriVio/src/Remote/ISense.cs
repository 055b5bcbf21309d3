// ReSharper disable SpecifyACultureInStringConversionExplicitly
namespace ZenriVio.Remote
{
    using System;
    using System.Windows.Forms;

    using Agilent.Velmevio.AppFW.Remote;

    /// <summary>
    /// While this is an interface, it isn't intended to be implemented more than once.
    /// </summary>
    public interface IRemote
    {
        /// <summary>
        /// See RemoteObject.AddProperty for more information (and C# info not documented here)
        /// </summary>
        /// <param name="publishedName">The name the published property should have.</param>
        /// <param name="owner">An instance of the parent class to the desired property.</param>
        /// <param name="actualName">The name of the property in the specified class.</param>
        void AddProperty(string publishedName, Object owner, string actualName);

        /// <summary>
        /// See RemoteObject.AddMethod for more information (and C# information not documented here)
        /// </summary>
        /// <param name="publishedName">The name the published method should have.</param>
        /// <param name="del">The delegate to publish.</param>
        void AddMethod(string publishedName, System.Delegate del);
    }

    /// <summary>
    /// Gives access to the InfiniiSim settings of the scope channels.
    /// </summary>
    public interface IRemoteSupportLayer
    {
        /// <summary>
        /// Sets the InfiniiSim settings of the specified channel.
        /// </summary>
        /// <param name="scopeChannel">The 1-4 channel number to operate on - NOT THE ZERO ORIGIN ARRAY INDEX</param>
        /// <param name="settings">The setter for the specified property</param>
        void SetInfiniiSimSettings(int scopeChannel, InfiniiSimOptions settings);

        /// <summary>
        /// Gets the parameter the same way as SetInfiniiSimSettings
        /// </summary>
        /// <param name="scopeChannel">The 1-4 channel number to operate on - NOT THE ZERO ORIGIN ARRAY INDEX</param>
        /// <returns></returns>
        InfiniiSimOptions GetInfiniiSimSettings(int scopeChannel);
    }
}
