// Stands in for the host program: loads the subassembly by its class name, as the host does,
// and calls its four methods in turn.
using System;

namespace Host
{
    class Program
    {
        static void Main()
        {
            Type type = Type.GetType("Subassembly.Graben_unverbaut_Bettungstyp_3_variabel_V2021, Graben_unverbaut_Bettungstyp_3_variabel", true);
            object subassembly = Activator.CreateInstance(type);
            foreach (string name in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                type.GetMethod(name).Invoke(subassembly, null);
        }
    }
}
