namespace Example
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Plays the host CAD program: loads the plug-in from beside this executable, creates its class and calls it.
    /// </summary>
    internal static class Program
    {
        static void Main()
        {
            string pluginDll = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "RStO12_Tafel_1_Zeile_1_V2019_1.dll" );
            Type type = Assembly.LoadFrom( pluginDll ).GetType( "Subassembly.RStO12_Tafel_1_Zeile_1_V2019_1", true );
            object subassembly = Activator.CreateInstance( type );
            foreach( string method in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" } )
                type.GetMethod( method ).Invoke( subassembly, null );
        }
    }
}
