using System.Reflection;

[assembly: AssemblyVersion(AssemblyVersion.kAssemblyVersion)]
[assembly: AssemblyFileVersion(AssemblyVersion.kFileVersion)]
[assembly: AssemblyInformationalVersion(AssemblyVersion.kProductVersion)]
[assembly: AssemblyProduct(AssemblyVersion.kProductName)]
[assembly: AssemblyCompany(AssemblyVersion.kCompanyName)]
[assembly: AssemblyCopyright(AssemblyVersion.kCopyright)]
[assembly: AssemblyDescription(AssemblyVersion.kDescription)]
[assembly: AssemblyTitle(AssemblyVersion.kDescription)]

internal class AssemblyVersion 
{
    public const string kCopyright = "Copyright 2012 to current year.  Contoso Software Ltd and its subsidiaries. All rights reserved.";
    public const string kProductName = "VersionControlConfigAddin";
    public const string kDescription = "Version Control Configuration Addin";
    public const string kCompanyName = "Contoso Software Ltd";
    public const string kFileVersion = "1.2.2.21";
    public const string kAssemblyVersion = "1.2.2.0";
    /// <summary>
    /// The informational version is the file version followed by the build number in brackets,
    /// while kBuildNumber and kBuildDate are not used by the attributes above.
    /// </summary>
    public const string kProductVersion = "1.2.2.21[C12221-11]";

    public const string kBuildNumber = "C12221-11";
    public const string kBuildDate = "(WINDOWS-NT 6.3)  (16 Mar 2018 : 02:29)";

}
