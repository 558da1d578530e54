/*
 * One part of a partial class derived from BllDisposable, adding an empty constructor.
 */
using Business;
namespace dalvezo;


public partial class AtombankImporter: BllDisposable {
    /// <summary>
    /// Only the base class's parameterless constructor runs, through the implicit base call.
    /// </summary>
    public AtombankImporter() {
    }
}
