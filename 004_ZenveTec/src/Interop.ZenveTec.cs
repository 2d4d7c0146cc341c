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
}
