/*
 * Gives derived classes the standard dispose pattern: Dispose calls the virtual Dispose(true),
 * suppresses finalization, and logs any exception instead of rethrowing it. The overload disposes
 * the owned handle only when it is called with true.
 */
using log4net;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SyveDex.Helpers
{
    public class BaseClass : IDisposable
    {
        private readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool disposed = false;
        private readonly SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);

        public void Dispose()
        {
            try
            {
                Dispose(true);

                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                _logger.Error("Error Dispose: " + ex.Message);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later calls return here, so the handle is released only once.
            if (disposed) return;

            if (disposing)
            {
                handle.Dispose();
            }

            disposed = true;
        }
    }
}
