namespace globalreports
{
    /// <summary>Messages shared by the global reports.</summary>
    public static class ldcommongb
    {
        public static readonly string gcConOpenErr = "ERROR- Connection to the Database not open. Please Re-Logon!!";
        public static readonly string gc64Bit = "ERROR: Please use the 64-bit application for this report.";
    }
}

namespace invslib
{
    /// <summary>Messages shared by the investment modules.</summary>
    public static class CompMsgs
    {
        public static readonly string modulesmicrodatabasenotopen = "ERROR- Connection to the Database not open. Please Re-Logon!!";
        public static readonly string launchfrom64pos = "ERROR: Please launch this module from the 64-bit application.";
    }
}

/// <summary>Message prefixes and the module name of the data-access reports.</summary>
public static class RolUtilities
{
    public static string GetDataFoundMessage() => "No. of records found: ";
    public static string GetErrorMessage() => "ERROR: ";
    public static string GetDataAccessErrorModule() => "Data Access";
}
