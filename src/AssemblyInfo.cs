using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("PlateDraw_Pxml")]
[assembly: AssemblyProduct("PlateDraw_Pxml")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("PlateDraw_Pxml.Tests")]
[assembly: InternalsVisibleTo("icelms")]
