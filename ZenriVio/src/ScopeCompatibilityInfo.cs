/*
 * Holds two version strings, FrameVersion and MinInfiniiumVersion, as a value type with public
 * fields.
 */
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Basics;
using ZenriVio;

namespace ZenriVio
{
    public struct ScopeCompatibilityInfo
    {
        public string FrameVersion;
        public string MinInfiniiumVersion;
    }
}
