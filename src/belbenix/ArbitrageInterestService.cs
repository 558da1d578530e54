/*
 * Declares part of a partial class deriving from BllDisposable, with an empty public constructor.
 */
using Business;
namespace belbenix;

public partial class ArbitrageInterestService : BllDisposable
{
    public ArbitrageInterestService()
    {
    }
}
