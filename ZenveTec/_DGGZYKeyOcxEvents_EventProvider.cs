/*
 * Connects a COM object's _DGGZYKeyOcxEvents connection point to .NET DevChange delegates. The
 * constructor keeps the object as an IConnectionPointContainer. Each add advises a new sink helper
 * and records its cookie. Each remove unadvises the first sink holding an equal delegate, and
 * after the last one releases the connection point so a later add starts over. Add and remove both
 * lock on the instance.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenveTec
{
    /// <summary>
    /// CLR Event source for the COM connectionpoint
    /// </summary>
    /// <remarks>
    /// The COM object must have a connectionpoint of type _DGGZYKeyOcxEvents. Also the COM object must implement
    /// IConnectionPointContainer 
    /// </remarks>
    internal sealed partial class _DGGZYKeyOcxEvents_EventProvider : ZenveTec._DGGZYKeyOcxEvents_Event, IDisposable
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per add, in add order; it is null before the first add and after
        /// the last removal.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value here is what tells add to run Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
            System.Guid tmpGuid = typeof(ZenveTec._DGGZYKeyOcxEvents).GUID;

            // Init runs on the first add and after the last sink is removed, and looks up the
            // connection point by the event interface's id.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out pConnectionPoint);
            m_ConnectionPoint = pConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_Event_DevChange(ZenveTec._DGGZYKeyOcxEvents_Event_DevChangeEventHandler eventHandler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint)
                {
                    Init();
                }

                ZenveTec._DGGZYKeyOcxEvents_SinkHelper spSinkHelper = new ZenveTec._DGGZYKeyOcxEvents_SinkHelper();
                int dwCookie = 0;
                // The cookie returned by Advise is the only handle Unadvise accepts for this
                // subscription, so it is kept on the sink.
                m_ConnectionPoint.Advise(spSinkHelper, out dwCookie);
                spSinkHelper.m_dwCookie = dwCookie;
                spSinkHelper.m_Event_DevChangeDelegate = eventHandler;
                m_aEventSinkHelpers.Add(spSinkHelper);
            }
        }

        public void remove_Event_DevChange(ZenveTec._DGGZYKeyOcxEvents_Event_DevChangeEventHandler eventHandler)
        {
            lock (this)
            {
                // When nothing is subscribed the list is null, and remove does nothing.
                if (null != m_aEventSinkHelpers)
                {
                    int nCntSinks = m_aEventSinkHelpers.Count;
                    for (int nCntr = 0; nCntr < nCntSinks; nCntr++)
                    {
                        ZenveTec._DGGZYKeyOcxEvents_SinkHelper spSinkHelper = (ZenveTec._DGGZYKeyOcxEvents_SinkHelper)(m_aEventSinkHelpers[nCntr]);
                        if (null != spSinkHelper.m_Event_DevChangeDelegate)
                        {
                            // Delegate equality compares target and method, so a separately
                            // created delegate for the same method still matches.
                            if (spSinkHelper.m_Event_DevChangeDelegate.Equals(eventHandler))
                            {
                                m_aEventSinkHelpers.RemoveAt(nCntr);
                                m_ConnectionPoint.Unadvise(spSinkHelper.m_dwCookie);
                                // The count was read before RemoveAt, so a value of 1 means the
                                // list is now empty.
                                if (nCntSinks <= 1)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }

                                // Only one sink is removed per call: a handler added twice needs
                                // two removes.
                                break;
                            }
                        }
                    }
                }
            }
        }

        public _DGGZYKeyOcxEvents_EventProvider(Object connectionContainer)
        {
            // The cast throws if the object does not implement IConnectionPointContainer.
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)connectionContainer;
        }

        public void Dispose()
        {
            // Reflection invokes Finalize virtually, so any finalizer this class defines runs
            // here; suppressing finalization afterwards keeps it from running again.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
