/*
 * Defines the Albezo class as a BllDisposable subclass with an empty parameterless constructor.
 */
using Business;

namespace Albezo
{
    public partial class Albezo : BllDisposable
    {

        public Albezo()
        {

        }
    }
}
