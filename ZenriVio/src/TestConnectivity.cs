/*
 * Holds one public field naming an HTML file and has no behavior.
 */
using TestStepLib.Objects;
namespace ZenriVio
{
    public class TestConnectivity
    {
	
        public string HtmlFile;
	
    }
}
