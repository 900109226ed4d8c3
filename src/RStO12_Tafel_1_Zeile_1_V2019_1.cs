/*
 * Builds, caches and loads a proxy assembly, then forwards calls to one instance of it. The static
 * constructor runs once per process and decides whether to compile. It compiles when the proxy DLL
 * is missing or older than the template file; when the template is absent, it loads the existing
 * DLL as it is. Compiling fills placeholders in the template and writes the DLL beside this
 * assembly. InitializeMethods then loads that DLL by reflection and fills the static fields. The
 * four instance methods call into those fields, so every instance shares one proxy object.
 */
namespace Subassembly
{
    using System;
    using System.Windows.Forms;
    using System.IO;
    using System.Reflection;
    using System.CodeDom.Compiler;
    using System.Linq;

    internal class RStO12_Tafel_1_Zeile_1_V2019_1
    {
        /// <summary>
        /// Every wrapper method invokes on this one object; it is set only after the type and all
        /// method lookups succeed.
        /// </summary>
        static object _subassemblyProxy;
        /// <summary>
        /// GetMethod returns null when no public method has that name, so a missing method shows up
        /// only when its wrapper is called.
        /// </summary>
        static System.Reflection.MethodInfo _DrawMethod;
        static System.Reflection.MethodInfo _GetLogicalNamesMethod;
        static System.Reflection.MethodInfo _GetInputParametersMethod;
        static System.Reflection.MethodInfo _GetOutputParametersMethod;
        static RStO12_Tafel_1_Zeile_1_V2019_1()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;

            // The DLL sits beside this assembly, while the template is looked up beside the host
            // executable, so the two folders can differ.
            string proxyPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
            string proxyDll = Path.Combine( proxyPath, "daa0268dbefa491aa0e2d7aa2fd4b068_Proxy.dll" );

            string proxyTemplatePath = Path.GetDirectoryName( System.Windows.Forms.Application.ExecutablePath );
            string proxyTemplate = Path.Combine( proxyTemplatePath, "ProxyDllTemplate.tpl" );

            //if the dll file doesn't exist or the file is older than the template, compile the proxy dll file
            bool needCompileProxyDll = false;
            if( !File.Exists( proxyDll ) )
                needCompileProxyDll = true;
            else if( File.Exists( proxyTemplate ) )
            {
                DateTime proxyWriteTime = File.GetLastWriteTime( proxyDll );
                DateTime templateWriteTime = File.GetLastWriteTime( proxyTemplate );
                // The comparison is strict, so a DLL whose write time equals the template's is
                // kept, not rebuilt.
                if( proxyWriteTime < templateWriteTime )
                    needCompileProxyDll = true;
            }
            else
                //no tpl file found, so don't know if the template has change, just use the exised proxy dll to run
            {
                InitializeMethods( proxyDll );
                return;
            }

            if( needCompileProxyDll )
                //read the ProxyDllTemplate template file, create proxy dll file and then initialize methods
            {
                string sourceCodes = System.IO.File.ReadAllText( proxyTemplate );
                // Placeholders are replaced as literal text, and any placeholder not listed here
                // stays in the source unchanged.
                sourceCodes = sourceCodes.Replace( "%SubassemblyClassName_Proxy%", "RStO12_Tafel_1_Zeile_1_V2019_1" );
                sourceCodes = sourceCodes.Replace( "%XamlFileName_Proxy%", "daa0268dbefa491aa0e2d7aa2fd4b068" );
                sourceCodes = sourceCodes.Replace( "%Version_Proxy%", "13.0.613.0" );

                string systemWindowsFormsDll = "System.Windows.Forms.dll";
                string systemCSharpDll = "Microsoft.CSharp.dll";
                string systemAssemblyDll = "System.dll";

                string[] assembliesReferenced = new string[]
                {
                    systemWindowsFormsDll,
                    systemCSharpDll,
                    systemAssemblyDll
                };

                // The old DLL is removed before compiling, so a compile error leaves no DLL and
                // the static constructor throws before InitializeMethods.
                if( File.Exists( proxyDll ) )
                    File.Delete( proxyDll );
                CompileCodes( sourceCodes, assembliesReferenced, proxyDll );
            }

            InitializeMethods( proxyDll );
        }

        static void InitializeMethods(string dllFile)
        {
            try
            {
                // Any load, lookup or construction failure is rethrown with the DLL's path, so the
                // static constructor fails with its cause.
                System.Reflection.Assembly proxyAssembly = System.Reflection.Assembly.LoadFrom( dllFile );
                // Passing true makes GetType throw when the type is absent, instead of returning
                // null.
                Type type = proxyAssembly.GetType( "Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_1_Zeile_1_V2019_1", true );
                _DrawMethod = type.GetMethod( "Draw" );
                _GetLogicalNamesMethod = type.GetMethod( "GetLogicalNames" );
                _GetInputParametersMethod = type.GetMethod( "GetInputParameters" );
                _GetOutputParametersMethod = type.GetMethod( "GetOutputParameters" );

                // This requires the proxy type to have a public parameterless constructor.
                _subassemblyProxy = Activator.CreateInstance( type );
            }
            catch( Exception ex )
            {
                throw new ApplicationException( "Failed to initialize methods from " + dllFile + "!", ex );
            }
       }

        static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument asks the compiler for debug information; the assembly is written to
            // outputDLLPath.
            CompilerParameters param = new CompilerParameters( assembliesReferenced, outputDLLPath, true );
            // This builds a class library rather than an executable.
            param.GenerateExecutable = false;

            using( Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider() )
            {
                CompilerResults results = provider.CompileAssemblyFromSource( param, sourceCodes );
                // Only errors fail the build, and warnings are ignored; each error is placed on
                // its own line of the exception message.
                if( results.Errors.HasErrors )
                    throw new ApplicationException( "Failed to compile assembly from source!" + Environment.NewLine + string.Join( Environment.NewLine, results.Errors.Cast<CompilerError>() ) );
            }
        }

        public void Draw()
        {
            // The null argument list means the proxy's Draw must take no parameters, and its
            // return value is discarded.
            _DrawMethod.Invoke( _subassemblyProxy, null );
        }

        public void GetLogicalNames()
        {
            // This forwards to the proxy's GetLogicalNames with no arguments and drops any result.
            _GetLogicalNamesMethod.Invoke( _subassemblyProxy, null );
        }

        public void GetOutputParameters()
        {
            // This forwards to the proxy's GetOutputParameters with no arguments and drops any
            // result.
            _GetOutputParametersMethod.Invoke( _subassemblyProxy, null );
        }

        public void GetInputParameters()
        {
            // This forwards to the proxy's GetInputParameters with no arguments and drops any
            // result.
            _GetInputParametersMethod.Invoke( _subassemblyProxy, null );
        }

    }
}
