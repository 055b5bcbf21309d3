/*
 * An empty public class that holds no state and has only a parameterless constructor.
 */
using TestStepLib;
using AgtAppUtilClass;

namespace ZenriVio
{
    public class MaskAlign
    {
        public MaskAlign()
        {
        }

    } // class MaskAlign
}
