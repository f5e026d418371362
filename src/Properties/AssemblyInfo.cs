using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("DB Assessment Tool")]
[assembly: AssemblyDescription("Assesses a SQL Server database against design rules")]
[assembly: AssemblyProduct("DB Assessment Tool")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("UnitTests")]

// Build and revision are stamped at build time as days since 2000 and two-second steps since
// midnight, which AssemblyExtensions.GetBuildDate reads back.
[assembly: AssemblyVersion("1.0.*")]
