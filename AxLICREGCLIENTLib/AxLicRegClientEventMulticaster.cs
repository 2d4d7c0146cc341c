/*
 * Receives the license client's COM event callbacks and hands each one to the owning
 * AxLicRegClient. It does this by calling the matching Raise method with the parent as sender and
 * the callback's arguments packed into an event object.
 */
namespace AxLICREGCLIENTLib
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// ClassInterfaceType.None keeps COM from generating a class interface, so callers reach this
    /// object only through the implemented event interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxLicRegClientEventMulticaster : LICREGCLIENTLib._DLicRegClientEvents
    {
        // Fields
        private AxLicRegClient parent;

        // Methods
        public AxLicRegClientEventMulticaster(AxLicRegClient parent)
        {
            // Each callback dereferences this field, so a null parent fails on the first event.
            this.parent = parent;
        }

        public virtual void LicAdded(string strLicID, string strLicValue, string strLicCreateDate, string strLicUpdateDate, string strLicUser, string strLicAdmin)
        {
            this.parent.RaiseOnLicAdded(this.parent, new _DLicRegClientEvents_LicAddedEvent(strLicID, strLicValue, strLicCreateDate, strLicUpdateDate, strLicUser, strLicAdmin));
        }

        public virtual void LicDeleted(string strLicID)
        {
            this.parent.RaiseOnLicDeleted(this.parent, new _DLicRegClientEvents_LicDeletedEvent(strLicID));
        }

        public virtual void LicUpdated(string strLicID, string strLicUpdateDate, int lLicUpdateTime)
        {
            this.parent.RaiseOnLicUpdated(this.parent, new _DLicRegClientEvents_LicUpdatedEvent(strLicID, strLicUpdateDate, lLicUpdateTime));
        }

        public virtual void MonitorError(int lErrCode, string strErrMsg)
        {
            this.parent.RaiseOnMonitorError(this.parent, new _DLicRegClientEvents_MonitorErrorEvent(lErrCode, strErrMsg));
        }
    }
}
