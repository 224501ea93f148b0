using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyProduct("Pyramid CRM Connect")]
[assembly: AssemblyCompany("Fenbezo")]
[assembly: AssemblyVersion("1.0.0.0")]

// Värdprogrammets stand-in och testerna implementerar Words och Excels interna interop-gränssnitt.
[assembly: InternalsVisibleTo("OfficeHost")]
[assembly: InternalsVisibleTo("PyramidCRMConnect.Tests")]
