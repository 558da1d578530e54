namespace Ldmasters
{
    /// <summary>The masters library's session part; the jobs that take it read nothing of it.</summary>
    public class ldclasslibrary
    {
    }
}
