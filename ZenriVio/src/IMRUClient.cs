/*
 * Declares one method, OpenMRUFile, through which an implementer opens the file named by its
 * argument.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZenriVio
{
    public interface IMRUClient
    {
        void OpenMRUFile(string fileName);
    }
}
