namespace ZenveTec {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch-only event interface; the GUID must match the control's event source or the
    /// connection point rejects the sink, and no notices arrive.
    /// </summary>
    [ComImport]
    [Guid("BFC52D76-49E5-42DD-96EB-50E1937853A6")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DGGZYKeyOcxEvents {
        
        /// <summary>
        /// DispId 1 routes the control's event by number, not name; isInsert distinguishes plug-in
        /// from removal.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Event_DevChange(byte isInsert, [MarshalAs(UnmanagedType.BStr)] string pid, [MarshalAs(UnmanagedType.BStr)] string vid, [MarshalAs(UnmanagedType.BStr)] string remark);
    }
    
    /// <summary>
    /// Hidden from COM so only the managed side uses this handler type.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _DGGZYKeyOcxEvents_Event_DevChangeEventHandler(byte isInsert, [MarshalAs(UnmanagedType.BStr)] string pid, [MarshalAs(UnmanagedType.BStr)] string vid, [MarshalAs(UnmanagedType.BStr)] string remark);

    /// <summary>
    /// Managed event view of _DGGZYKeyOcxEvents; the runtime creates the provider named here for the
    /// COM object whose event is subscribed.
    /// </summary>
    [ComEventInterface(typeof(_DGGZYKeyOcxEvents), typeof(_DGGZYKeyOcxEvents_EventProvider))]
    [ComVisibleAttribute(false)]
    public interface _DGGZYKeyOcxEvents_Event {
        event _DGGZYKeyOcxEvents_Event_DevChangeEventHandler Event_DevChange;
    }

    /// <summary>
    /// The provider's add_ and remove_ methods can't implement a C# event, so the event is
    /// implemented here and forwards to them.
    /// </summary>
    internal sealed partial class _DGGZYKeyOcxEvents_EventProvider {
        event _DGGZYKeyOcxEvents_Event_DevChangeEventHandler _DGGZYKeyOcxEvents_Event.Event_DevChange {
            add { this.add_Event_DevChange(value); }
            remove { this.remove_Event_DevChange(value); }
        }
    }
}
