using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;
[assembly:AssemblyTitle("MinonexLocal Client Library")]
[assembly:AssemblyVersion("1.0.0.0")]
#if INSTALLER
	[assembly:AssemblyDelaySign(true)]
	[assembly:AssemblyKeyFile("ensimpublicprivate.snk")]
#endif
[assembly:System.CLSCompliant(true)]
#if MINONEX
[assembly:NeutralResourcesLanguageAttribute("en-US")]
#endif
