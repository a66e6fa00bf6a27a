using System;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Provides utility methods for retrieving assembly version information.
/// </summary>
public static class AssemblyVersionHelper
{
    /// <summary>
    /// Returns a version banner string containing the assembly name, version, and company.
    /// </summary>
    public static string GetVersionBanner()
    {
        // This returns the assembly holding this helper, which is not necessarily the process's
        // entry executable.
        Assembly exeAssembly = Assembly.GetExecutingAssembly();
        Version version = exeAssembly.GetName().Version;
        string name = exeAssembly.GetName().Name;
        AssemblyCompanyAttribute companyAttribute = null;
        object[] attrs = exeAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), inherit: true);
        // Only the first company attribute found is used.
        if (attrs.Length > 0)
        {
            companyAttribute = (AssemblyCompanyAttribute)attrs[0];
        }
        string company = companyAttribute?.Company ?? "";
        return String.Format(CultureInfo.InvariantCulture, "{0} v{1}.{2}.{3}.{4} - {5}", name
            , version.Major, version.Minor, version.Build, version.Revision, company);
    }
}
