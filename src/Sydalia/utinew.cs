/*
 * Declares part of a partial class derived from Business.BllDisposable, with missing-XML-comment
 * warnings suppressed.
 */
#pragma warning disable 1591
namespace Sydalia
{
    public partial class utinew : Business.BllDisposable
    {
        /// <summary>
        /// Adds nothing beyond implicitly calling the base parameterless constructor.
        /// </summary>
        public utinew() { }
    }
}
#pragma warning restore 1591
