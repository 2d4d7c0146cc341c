/*
 * COM interop declarations for two unrelated components: a key-event source and a component
 * registrar. Key events reach managed code through the sink helper's OnKeyEventChange, which
 * forwards its four arguments to the delegate it holds. Subscribing through _IKeyEvents_Event
 * passes the handler to the provider's add_ and remove_ methods. The registrar is reached through
 * CompReg or IComponentRegistrar, and every call goes to the COM object through the runtime
 * because no method here has a managed body.
 */
namespace ObveRio
{

    /// <summary>
    /// Dispatch-only source interface of the key's events; the GUID must match the one the event
    /// provider looks up, or the connection point rejects the sink.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("24642686-4E2A-410B-91A0-468AFEC226CF")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IKeyEvents
    {
        /// <summary>
        /// Dispatch calls are matched by this id, not by name, so changing it stops the source's
        /// calls from reaching this method. The three strings arrive as BSTRs and are marshalled to
        /// managed strings; UIRet is passed as a plain int.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnKeyEventChange([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string KeyEvent, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string CertSN, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ErrorMsg, int UIRet);
    }

    /// <summary>
    /// Its parameters follow the order and types of _IKeyEvents.OnKeyEventChange, so the sink can
    /// pass the arguments straight through.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IKeyEvents_OnKeyEventChangeEventHandler(string KeyEvent, string CertSN, string ErrorMsg, int UIRet);

    /// <summary>
    /// Managed event view of _IKeyEvents; the runtime creates the provider named here for the COM
    /// object whose event is subscribed.
    /// </summary>
    [global::System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_IKeyEvents), typeof(_IKeyEvents_EventProvider))]
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface _IKeyEvents_Event
    {
        event _IKeyEvents_OnKeyEventChangeEventHandler OnKeyEventChange;
    }

    /// <summary>
    /// The provider's add_ and remove_ methods can't implement a C# event, so the event is
    /// implemented here and forwards to them.
    /// </summary>
    internal sealed partial class _IKeyEvents_EventProvider
    {
        /// <summary>
        /// Because this is an explicit interface implementation, the event can be reached only
        /// through a _IKeyEvents_Event reference, not through the provider type itself.
        /// </summary>
        event _IKeyEvents_OnKeyEventChangeEventHandler _IKeyEvents_Event.OnKeyEventChange
        {
            add { this.add_OnKeyEventChange(value); }
            remove { this.remove_OnKeyEventChange(value); }
        }
    }

    /// <summary>
    /// Implements the source interface by forwarding each OnKeyEventChange call to the delegate it
    /// holds. ClassInterfaceType.None means COM sees only _IKeyEvents on it.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IKeyEvents_SinkHelper
        : _IKeyEvents
    {
        /// <summary>
        /// Null until a handler is assigned; while it is null, incoming events are dropped.
        /// </summary>
        public _IKeyEvents_OnKeyEventChangeEventHandler m_OnKeyEventChangeDelegate;

        /// <summary>
        /// Set to 0 by the constructor; nothing in this class reads or changes it.
        /// </summary>
        public int m_dwCookie;

        public void OnKeyEventChange(
            string KeyEvent,
            string CertSN,
            string ErrorMsg,
            int UIRet
        )
        {
            // With no delegate, the call returns without doing anything, so events raised before a
            // handler is attached are lost.
            if ((this.m_OnKeyEventChangeDelegate != null))
            {
                // The delegate may be multicast, so each attached handler runs in order with the
                // same four values. An exception from a handler leaves this method and skips any
                // handlers after it.
                this.m_OnKeyEventChangeDelegate(KeyEvent, CertSN, ErrorMsg, UIRet);
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create sinks.
        /// </summary>
        internal _IKeyEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnKeyEventChangeDelegate = null;
        }
    }

    /// <summary>
    /// Its methods are extern InternalCall, so each call is routed by the runtime to the COM object
    /// created for this class.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("091640A2-AF53-4330-B371-CA8170B16849")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class CompRegClass
        : IComponentRegistrar, CompReg
    {
        /// <summary>
        /// The path is passed in only, as a BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Attach([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPath);

        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RegisterAll();

        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void UnregisterAll();

        /// <summary>
        /// Both arrays are filled by the COM object and reach the caller as System.Array, so
        /// callers must cast or enumerate them to get the elements.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetComponents(out global::System.Array pbstrCLSIDs, out global::System.Array pbstrDescriptions);

        /// <summary>
        /// The CLSID goes in as a BSTR string, not as a Guid, so its text form must be one the COM
        /// object accepts.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RegisterComponent([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCLSID);

        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void UnregisterComponent([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCLSID);
    }

    /// <summary>
    /// Its GUID is the same one CompReg declares, so asking the object for either interface asks
    /// for the same interface.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("A817E7A2-43FA-11D0-9E44-00AA00B6770A")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IComponentRegistrar
    {
        /// <summary>
        /// The DispIds 1 to 6 here must match those on CompRegClass, because late-bound calls are
        /// dispatched by id.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Attach([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPath);

        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RegisterAll();

        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UnregisterAll();

        /// <summary>
        /// Out-only, so any values the caller puts in these variables are ignored and replaced on
        /// return.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetComponents(out global::System.Array pbstrCLSIDs, out global::System.Array pbstrDescriptions);

        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RegisterComponent([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCLSID);

        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UnregisterComponent([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCLSID);
    }

    /// <summary>
    /// Coclass interface of the registrar; creating it creates a CompRegClass.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("A817E7A2-43FA-11D0-9E44-00AA00B6770A")]
    [global::System.Runtime.InteropServices.CoClassAttribute(typeof(CompRegClass))]
    public interface CompReg
        : IComponentRegistrar
    {
    }
}
