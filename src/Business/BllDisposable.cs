using System;

namespace Business
{
    /// <summary>
    /// Base of every business class: each job is a method on a short-lived object that the caller disposes.
    /// </summary>
    public abstract class BllDisposable : IDisposable
    {
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
