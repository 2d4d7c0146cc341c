using System.Runtime.InteropServices;

namespace ZenveTec
{
    /// <summary>
    /// Helper class wrapping the delegate and the cookie. We use this helper to support class events.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DGGZYKeyOcxEvents_SinkHelper : _DGGZYKeyOcxEvents
    {
        public ZenveTec._DGGZYKeyOcxEvents_Event_DevChangeEventHandler m_Event_DevChangeDelegate;
        /// <summary>
        /// Holds the cookie from Advise, which Unadvise needs to detach this sink.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called by the COM connection point for each device notice; with no delegate set the
        /// notice is ignored.
        /// </summary>
        public void Event_DevChange(byte isInsert, string pid, string vid, string remark)
        {
            if (null != m_Event_DevChangeDelegate)
            {
                m_Event_DevChangeDelegate(isInsert, pid, vid, remark);
                return;
            }
        }

        internal _DGGZYKeyOcxEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_Event_DevChangeDelegate = null;
        }
    }
}
