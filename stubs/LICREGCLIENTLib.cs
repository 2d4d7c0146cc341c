// Stand-in for the LicRegClient control's type library (LICREGCLIENTLib): the control's event
// interface and its coclass. No ActiveX control runs here; the GUIDs are the stand-in's own.
namespace LICREGCLIENTLib
{
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("16FEC341-EED5-4081-AAA8-849204E572FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DLicRegClientEvents
    {
        [DispId(1)]
        void LicAdded(string strLicID, string strLicValue, string strLicCreateDate, string strLicUpdateDate, string strLicUser, string strLicAdmin);

        [DispId(2)]
        void LicDeleted(string strLicID);

        [DispId(3)]
        void LicUpdated(string strLicID, string strLicUpdateDate, int lLicUpdateTime);

        [DispId(4)]
        void MonitorError(int lErrCode, string strErrMsg);
    }

    /// <summary>
    /// The control's coclass; its GUID stands in for the control's CLSID.
    /// </summary>
    [ComImport]
    [Guid("3B3092DF-2B7E-4B73-912B-4645568B7C70")]
    public class LicRegClientClass
    {
    }
}
