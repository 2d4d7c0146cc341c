/*
 * Hosts the LicRegClient ActiveX control in Windows Forms and turns its COM events into .NET
 * events. The base AxHost gets the control class's GUID string, which it uses to create the
 * control. When AxHost attaches the event sink, a multicaster is connected to the control's
 * _DLicRegClientEvents connection point. Each COM event then reaches one RaiseOn method, which
 * raises the matching event with an argument object that carries the event's parameters as public
 * fields. DetachSink later disconnects that link.
 */
namespace AxLICREGCLIENTLib
{
    using System.Windows.Forms;

    /// <summary>
    /// Windows Forms wrapper of the LicRegClient control. Its events are raised by the multicaster,
    /// which the control's connection point calls.
    /// </summary>
    public class AxLicRegClient : AxHost
    {
        // Fields
        private AxLicRegClientEventMulticaster eventMulticaster;
        /// <summary>
        /// Holds the live connection-point link. It is set only by CreateSink, so CreateSink must
        /// run before DetachSink can disconnect it.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;

        // Events
        public event _DLicRegClientEvents_LicAddedEventHandler LicAdded;
        public event _DLicRegClientEvents_LicDeletedEventHandler LicDeleted;
        public event _DLicRegClientEvents_LicUpdatedEventHandler LicUpdated;
        public event _DLicRegClientEvents_MonitorErrorEventHandler MonitorError;

        // Methods
        public AxLicRegClient() : base(typeof(LICREGCLIENTLib.LicRegClientClass).GUID.ToString())
        {
        }

        /// <summary>
        /// AxHost calls this once the control exists. The multicaster is created first because the
        /// cookie registers it as the receiver for the control's events.
        /// </summary>
        protected override void CreateSink()
        {
            this.eventMulticaster = new AxLicRegClientEventMulticaster(this);
            // GetOcx supplies the underlying control object, and the interface type tells the
            // cookie which of its connection points to connect to.
            this.cookie = new AxHost.ConnectionPointCookie(this.GetOcx(), this.eventMulticaster, typeof(LICREGCLIENTLib._DLicRegClientEvents));
        }

        protected override void DetachSink()
        {
            this.cookie.Disconnect();
        }

        internal void RaiseOnLicAdded(object sender, _DLicRegClientEvents_LicAddedEvent e)
        {
            // With no subscribers the event field is null, so the COM notification is dropped
            // without error.
            if (this.LicAdded != null)
            {
                this.LicAdded(sender, e);
            }
        }

        internal void RaiseOnLicDeleted(object sender, _DLicRegClientEvents_LicDeletedEvent e)
        {
            if (this.LicDeleted != null)
            {
                this.LicDeleted(sender, e);
            }
        }

        internal void RaiseOnLicUpdated(object sender, _DLicRegClientEvents_LicUpdatedEvent e)
        {
            if (this.LicUpdated != null)
            {
                this.LicUpdated(sender, e);
            }
        }

        internal void RaiseOnMonitorError(object sender, _DLicRegClientEvents_MonitorErrorEvent e)
        {
            if (this.MonitorError != null)
            {
                this.MonitorError(sender, e);
            }
        }
    }

    /// <summary>
    /// Each delegate pairs one COM event with its argument class; the multicaster's calls reach
    /// handlers through these types.
    /// </summary>
    public delegate void _DLicRegClientEvents_LicAddedEventHandler(object sender, _DLicRegClientEvents_LicAddedEvent e);

    public delegate void _DLicRegClientEvents_LicDeletedEventHandler(object sender, _DLicRegClientEvents_LicDeletedEvent e);

    public delegate void _DLicRegClientEvents_LicUpdatedEventHandler(object sender, _DLicRegClientEvents_LicUpdatedEvent e);

    public delegate void _DLicRegClientEvents_MonitorErrorEventHandler(object sender, _DLicRegClientEvents_MonitorErrorEvent e);

    /// <summary>
    /// Carries the six strings of a LicAdded notification exactly as given to the constructor, with
    /// no parsing or checking.
    /// </summary>
    public class _DLicRegClientEvents_LicAddedEvent
    {
        // Fields
        public string strLicID;
        public string strLicValue;
        public string strLicCreateDate;
        public string strLicUpdateDate;
        public string strLicUser;
        public string strLicAdmin;

        // Methods
        public _DLicRegClientEvents_LicAddedEvent(string strLicID, string strLicValue, string strLicCreateDate, string strLicUpdateDate, string strLicUser, string strLicAdmin)
        {
            this.strLicID = strLicID;
            this.strLicValue = strLicValue;
            this.strLicCreateDate = strLicCreateDate;
            this.strLicUpdateDate = strLicUpdateDate;
            this.strLicUser = strLicUser;
            this.strLicAdmin = strLicAdmin;
        }
    }

    public class _DLicRegClientEvents_LicDeletedEvent
    {
        // Fields
        public string strLicID;

        // Methods
        public _DLicRegClientEvents_LicDeletedEvent(string strLicID)
        {
            this.strLicID = strLicID;
        }
    }

    /// <summary>
    /// lLicUpdateTime is passed through as a plain int and is not interpreted here.
    /// </summary>
    public class _DLicRegClientEvents_LicUpdatedEvent
    {
        // Fields
        public string strLicID;
        public string strLicUpdateDate;
        public int lLicUpdateTime;

        // Methods
        public _DLicRegClientEvents_LicUpdatedEvent(string strLicID, string strLicUpdateDate, int lLicUpdateTime)
        {
            this.strLicID = strLicID;
            this.strLicUpdateDate = strLicUpdateDate;
            this.lLicUpdateTime = lLicUpdateTime;
        }
    }

    /// <summary>
    /// Holds the control's error code and message as received, so handlers see the raw values.
    /// </summary>
    public class _DLicRegClientEvents_MonitorErrorEvent
    {
        // Fields
        public int lErrCode;
        public string strErrMsg;

        // Methods
        public _DLicRegClientEvents_MonitorErrorEvent(int lErrCode, string strErrMsg)
        {
            this.lErrCode = lErrCode;
            this.strErrMsg = strErrMsg;
        }
    }
}
