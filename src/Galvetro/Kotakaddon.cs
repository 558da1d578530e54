/*
 * Declares the partial class Kotakaddon, derived from Business.BllDisposable.
 */
namespace Galvetro
{
    public partial class Kotakaddon : Business.BllDisposable
    {
        /// <summary>
        /// Performs no initialization of its own.
        /// </summary>
        public Kotakaddon()
        {
        }
    }
}
