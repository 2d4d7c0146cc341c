#pragma warning disable 108

namespace ObveRio
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
using System.Threading;
    
    /// <summary>
    ///The _IKeyEvents_EventProvider class is used to provide strongly type connection
    /// points to the caller.  It acts as the container class for all outgoing interfaces.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.InteropServices", "4.0.30319.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class _IKeyEvents_EventProvider : _IKeyEvents_Event, IDisposable
    {
        
        // IConnectionPointContainer instance.
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        // Collection of the registered event sink helpers.
        private ArrayList m_aEventSinkHelpers;
        
        // Connection point for the outgoing event interface.
        private IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        ///Initializes the connection point based on the guid value.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tempConnectionPoint = null;
            Guid tempGuid = typeof(_IKeyEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref tempGuid, out tempConnectionPoint);
            m_ConnectionPoint = tempConnectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }
        
        /// <summary>
        ///Adds the event handler to the event.
        /// </summary>
        public void add_OnKeyEventChange(_IKeyEvents_OnKeyEventChangeEventHandler handler)
{
            System.Threading.Monitor.Enter(this);
try
{if ((m_ConnectionPoint == null))
{
Init();
}
_IKeyEvents_SinkHelper tempSinkHelper = new _IKeyEvents_SinkHelper();
int tempCookie = 0;
m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
tempSinkHelper.m_dwCookie = tempCookie;
tempSinkHelper.m_OnKeyEventChangeDelegate = handler;
m_aEventSinkHelpers.Add(tempSinkHelper);
}
finally
{
System.Threading.Monitor.Exit(this);
}
}
        
        /// <summary>
        ///Removes the event handler from the event.
        /// </summary>
        public void remove_OnKeyEventChange(_IKeyEvents_OnKeyEventChangeEventHandler handler)
{
            System.Threading.Monitor.Enter(this);
try
{if ((m_aEventSinkHelpers != null))
{
int tempCount = m_aEventSinkHelpers.Count;
int tempIndex = 0;
if ((0 < tempCount))
{
while ((tempIndex < tempCount))
{
_IKeyEvents_SinkHelper currentSinkHelper = ((_IKeyEvents_SinkHelper)(m_aEventSinkHelpers[tempIndex]));
if (((currentSinkHelper.m_OnKeyEventChangeDelegate != null) 
&& currentSinkHelper.m_OnKeyEventChangeDelegate.Equals(handler)))
{
m_aEventSinkHelpers.RemoveAt(tempIndex);
m_ConnectionPoint.Unadvise(currentSinkHelper.m_dwCookie);
if ((tempCount <= 1))
{
Marshal.ReleaseComObject(m_ConnectionPoint);
m_ConnectionPoint = null;
m_aEventSinkHelpers = null;
}
break;
}
tempIndex = (tempIndex + 1);
}
}
}
}
finally
{
System.Threading.Monitor.Exit(this);
}
}
        
        /// <summary>
        ///Constructor for the EventProvider object.
        /// </summary>
        public _IKeyEvents_EventProvider(object connectionPointContainer)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(connectionPointContainer));
        }
        
        /// <summary>
        ///Dispose routine for the EventProvider object.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
#pragma warning restore 108
