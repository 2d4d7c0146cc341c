/*
 * Wraps a COM object's connection point for one outgoing event interface. The constructor only
 * stores the object as an IConnectionPointContainer. Init must run before m_ConnectionPoint or
 * m_aEventSinkHelpers are read. Dispose runs the finalizer's cleanup early.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;

namespace YNCAZLLib
{
    internal sealed partial class _IYNCAZLCOMEvents_EventProvider : _IYNCAZLCOMEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid guid = new Guid(new byte[16]
            {
                85, 161, 17, 197, 31, 216, 205, 79, 188, 127,
                141, 93, 46, 64, 64, 77
            });
            // FindConnectionPoint looks up the connection point for the outgoing interface whose
            // IID is built from these 16 bytes.
            m_ConnectionPointContainer.FindConnectionPoint(ref guid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        public _IYNCAZLCOMEvents_EventProvider(object RCWConnectionPointContainer)
        {
            // The cast throws InvalidCastException if the object lacks IConnectionPointContainer.
            // No connection point is looked up until Init runs.
            m_ConnectionPointContainer = (IConnectionPointContainer)RCWConnectionPointContainer;
        }

        public void Dispose()
        {
            // Finalize is non-public, so it is reached through reflection. SuppressFinalize then
            // keeps the garbage collector from running it a second time.
            GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }
}
