// Stand-in for the proxy template that the host CAD program ships beside its executable; the host's runtime is not rebuilt.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    using System;

    /// <summary>
    /// The proxy that the plug-in compiles; each method prints its name and the values put into the template.
    /// </summary>
    public class %SubassemblyClassName_Proxy%
    {
        const string Values = "%SubassemblyClassName_Proxy%, %XamlFileName_Proxy%, %Version_Proxy%";

        public void Draw()
        {
            Console.WriteLine( "Draw: " + Values );
        }

        public void GetLogicalNames()
        {
            Console.WriteLine( "GetLogicalNames: " + Values );
        }

        public void GetInputParameters()
        {
            Console.WriteLine( "GetInputParameters: " + Values );
        }

        public void GetOutputParameters()
        {
            Console.WriteLine( "GetOutputParameters: " + Values );
        }
    }
}
