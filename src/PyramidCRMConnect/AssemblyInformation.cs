/*
 * Reads the product name, company and version of the assembly that holds this class.
 */
using System.Reflection;

namespace PyramidCRMConnect
{
    /// <summary>
    /// Produktuppgifter ur assemblyns egna attribut (Properties/AssemblyInfo.cs).
    /// </summary>
    internal static class AssemblyInformation
    {
        public static string AssemblyProduct
        {
            get { return ((AssemblyProductAttribute)Attribute(typeof(AssemblyProductAttribute))).Product; }
        }

        public static string AssemblyCompany
        {
            get { return ((AssemblyCompanyAttribute)Attribute(typeof(AssemblyCompanyAttribute))).Company; }
        }

        public static string AssemblyVersion
        {
            get { return typeof(AssemblyInformation).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Takes the first attribute of the given type on this assembly; with none declared,
        /// indexing the empty array throws IndexOutOfRangeException, so the properties above fail
        /// rather than return null.
        /// </summary>
        private static object Attribute(System.Type type)
        {
            return typeof(AssemblyInformation).Assembly.GetCustomAttributes(type, false)[0];
        }
    }
}
