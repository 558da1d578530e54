/*
 * Declares one part of a partial class derived from BllDisposable.
 */
using Business;
using System.Data.SqlClient;
using System.IO.Ports;
namespace evlalia;

public partial class BrokerageReport: BllDisposable
{
    /// <summary>
    /// Parameterless constructor adding no setup beyond the implicit base constructor call.
    /// </summary>
    public BrokerageReport()
    {
        
    }
}
