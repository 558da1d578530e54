using Business;
using DAL;
using ldaddon;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Windows.Forms;

public partial class BrokerageReport: BllDisposable
{
    /// <summary>
    /// Parameterless constructor with no setup; instances rely on BllDisposable for cleanup.
    /// </summary>
    public BrokerageReport()
    {
        
    }
}
