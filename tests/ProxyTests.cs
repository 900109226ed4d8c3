namespace Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Runs the example host with mono in a fresh folder per case, as the static constructor runs once per process.
    /// </summary>
    public class ProxyTests : IDisposable
    {
        const string Values = ": RStO12_Tafel_1_Zeile_1_V2019_1, daa0268dbefa491aa0e2d7aa2fd4b068, 13.0.613.0";
        readonly string _dir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );
        readonly string _template;
        readonly string _proxyDll;

        public ProxyTests()
        {
            Directory.CreateDirectory( _dir );
            foreach( string file in new string[] { "Example.exe", "RStO12_Tafel_1_Zeile_1_V2019_1.dll", "ProxyDllTemplate.tpl" } )
                File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, file ), Path.Combine( _dir, file ) );
            _template = Path.Combine( _dir, "ProxyDllTemplate.tpl" );
            _proxyDll = Path.Combine( _dir, "daa0268dbefa491aa0e2d7aa2fd4b068_Proxy.dll" );
        }

        public void Dispose()
        {
            Directory.Delete( _dir, true );
        }

        int Run( out string output )
        {
            ProcessStartInfo start = new ProcessStartInfo( "mono", "Example.exe" );
            start.WorkingDirectory = _dir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using( Process process = Process.Start( start ) )
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void NoProxyDll_CompilesItAndForwardsTheHostsCalls()
        {
            string output;
            Assert.Equal( 0, Run( out output ) );
            Assert.Equal( "GetLogicalNames" + Values + "\nGetInputParameters" + Values + "\nGetOutputParameters" + Values + "\nDraw" + Values + "\n", output );
            Assert.True( File.Exists( _proxyDll ) );
        }

        [Fact]
        public void ProxyDllOlderThanChangedTemplate_IsRebuilt()
        {
            string output;
            Run( out output );
            File.WriteAllText( _template, File.ReadAllText( _template ).Replace( "\"Draw: \"", "\"Changed Draw: \"" ) );
            File.SetLastWriteTime( _proxyDll, File.GetLastWriteTime( _template ).AddHours( -1 ) );
            Assert.Equal( 0, Run( out output ) );
            Assert.Contains( "Changed Draw" + Values, output );
        }

        [Theory]
        [InlineData( true )]
        [InlineData( false )]
        public void ProxyDllNewerThanTemplateOrWithoutTemplate_IsLoadedAsIs( bool keepTemplate )
        {
            string output;
            Run( out output );
            DateTime built = File.GetLastWriteTime( _proxyDll );
            File.WriteAllText( _template, "does not compile" );
            File.SetLastWriteTime( _template, built.AddHours( -1 ) );
            if( !keepTemplate )
                File.Delete( _template );
            Assert.Equal( 0, Run( out output ) );
            Assert.Contains( "Draw" + Values, output );
            Assert.Equal( built, File.GetLastWriteTime( _proxyDll ) );
        }

        [Fact]
        public void TemplateThatDoesNotCompile_FailsAndLeavesNoProxyDll()
        {
            File.WriteAllText( _template, "does not compile" );
            string output;
            Assert.NotEqual( 0, Run( out output ) );
            Assert.Contains( "Failed to compile assembly from source!", output );
            Assert.Contains( "error CS", output );
            Assert.False( File.Exists( _proxyDll ) );
        }

        [Fact]
        public void ProxyWithoutTheExpectedType_FailsWithTheCause()
        {
            File.WriteAllText( _template, File.ReadAllText( _template ).Replace( "CivilRuntime", "Other" ) );
            string output;
            Assert.NotEqual( 0, Run( out output ) );
            Assert.Contains( "TypeLoadException", output );
        }
    }
}
