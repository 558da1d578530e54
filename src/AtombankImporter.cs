using Business;


/// <summary>
/// Holds no logic; inherits disposal behaviour from BllDisposable only.
/// </summary>
public class AtombankImporter: BllDisposable {
    public AtombankImporter() {
    }
}
