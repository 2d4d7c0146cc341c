/*
 * Checks that events raised by COM objects reach managed handlers through their interop wrappers.
 * ComEventSource plays the native object. EventsOf builds the event provider that the CLR would
 * create. Subscribing a handler on that provider makes it ask the source for a connection point
 * and advise a sink. Raise then calls the sink by method name, and the sink calls the delegates.
 * The LicRegClient test skips the connection point and calls the control's multicaster directly.
 * The last test checks only metadata: the coclass mapping and the DispIds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using AxLICREGCLIENTLib;
using ObveRio;
using Stubs;
using Xunit;
using ZenveTec;

public class InteropTests
{
    // The host's part: on Windows the CLR creates the provider that the event interface names for
    // the COM object whose event is subscribed.
    private static T EventsOf<T>(object source)
    {
        // If T carries no ComEventInterfaceAttribute, attr is null and the next line throws
        // NullReferenceException. The provider type is built with the source object as its only
        // constructor argument.
        ComEventInterfaceAttribute attr = typeof(T).GetCustomAttribute<ComEventInterfaceAttribute>();
        return (T)Activator.CreateInstance(attr.EventProvider, source);
    }

    [Fact]
    public void LicRegClientEventsReachTheWrapperHandlers()
    {
        // Disposing the control at the end releases the wrapper even when an assertion fails.
        using (AxLicRegClient control = new AxLicRegClient())
        {
            List<object[]> seen = new List<object[]>();
            control.LicAdded += (s, e) => seen.Add(new object[] { s, e.strLicID, e.strLicValue, e.strLicCreateDate, e.strLicUpdateDate, e.strLicUser, e.strLicAdmin });
            control.LicDeleted += (s, e) => seen.Add(new object[] { s, e.strLicID });
            control.LicUpdated += (s, e) => seen.Add(new object[] { s, e.strLicID, e.strLicUpdateDate, e.lLicUpdateTime });
            control.MonitorError += (s, e) => seen.Add(new object[] { s, e.lErrCode, e.strErrMsg });

            // AxHost's part: the control's connection point calls the multicaster.
            LICREGCLIENTLib._DLicRegClientEvents sink = new AxLicRegClientEventMulticaster(control);
            // Each call stands for one event fired by the control. The multicaster turns it into
            // the matching event on the control, with the control as sender and the arguments
            // packed into the event's args object.
            sink.LicAdded("L1", "V", "2026-01-01", "2026-02-01", "user", "admin");
            sink.LicDeleted("L2");
            sink.LicUpdated("L3", "2026-03-01", 42);
            sink.MonitorError(7, "lost");

            // The lists are compared element by element, so the order of seen must follow the
            // order of the four calls above. The first element checks that the sender is the
            // control itself.
            Assert.Equal(new object[] { control, "L1", "V", "2026-01-01", "2026-02-01", "user", "admin" }, seen[0]);
            Assert.Equal(new object[] { control, "L2" }, seen[1]);
            Assert.Equal(new object[] { control, "L3", "2026-03-01", 42 }, seen[2]);
            Assert.Equal(new object[] { control, 7, "lost" }, seen[3]);
        }
    }

    [Fact]
    public void KeyEventsReachEachHandlerUntilRemoved()
    {
        // The source is keyed to _IKeyEvents' GUID, so the provider's FindConnectionPoint request
        // for that interface is accepted. Any other GUID would throw COMException with
        // CONNECT_E_NOCONNECTION.
        ComEventSource key = new ComEventSource(typeof(_IKeyEvents).GUID);
        _IKeyEvents_Event events = EventsOf<_IKeyEvents_Event>(key);
        List<string> first = new List<string>();
        List<string> second = new List<string>();
        _IKeyEvents_OnKeyEventChangeEventHandler firstHandler = (e, sn, msg, ui) => first.Add(e + "|" + sn + "|" + msg + "|" + ui);
        events.OnKeyEventChange += firstHandler;
        events.OnKeyEventChange += (e, sn, msg, ui) => second.Add(e + "|" + sn + "|" + msg + "|" + ui);

        // Both handlers are advised at this point, so each receives "insert|SN1||0": the empty
        // message leaves two bars side by side.
        key.Raise("OnKeyEventChange", "insert", "SN1", "", 0);
        // Removing one handler must unadvise only that handler. The second raise shows the other
        // one still connected.
        events.OnKeyEventChange -= firstHandler;
        key.Raise("OnKeyEventChange", "remove", "SN1", "gone", 1);

        Assert.Equal(new[] { "insert|SN1||0" }, first);
        Assert.Equal(new[] { "insert|SN1||0", "remove|SN1|gone|1" }, second);
    }

    [Fact]
    public void DeviceNoticesReachTheHandler()
    {
        ComEventSource device = new ComEventSource(typeof(_DGGZYKeyOcxEvents).GUID);
        _DGGZYKeyOcxEvents_Event events = EventsOf<_DGGZYKeyOcxEvents_Event>(device);
        List<string> seen = new List<string>();
        events.Event_DevChange += (isInsert, pid, vid, remark) => seen.Add(isInsert + "|" + pid + "|" + vid + "|" + remark);

        // The first argument is passed as a byte, and its value prints as "1" in the joined
        // string.
        device.Raise("Event_DevChange", (byte)1, "0x0001", "0x096E", "key in");

        Assert.Equal(new[] { "1|0x0001|0x096E|key in" }, seen);
        ((IDisposable)events).Dispose();
    }

    [Fact]
    public void CompRegIsCreatedAsCompRegClassWithTheSameDispIds()
    {
        // The CoClass attribute on CompReg is what makes creating a CompReg create a CompRegClass.
        Assert.Equal(typeof(CompRegClass), typeof(CompReg).GetCustomAttribute<CoClassAttribute>().CoClass);
        foreach (MethodInfo method in typeof(IComponentRegistrar).GetMethods())
        {
            // The method is looked up by name, so an overloaded name would throw
            // AmbiguousMatchException and a missing one would fail on null. The loop covers only
            // the methods that IComponentRegistrar declares itself.
            MethodInfo implemented = typeof(CompRegClass).GetMethod(method.Name);
            Assert.Equal(method.GetCustomAttribute<DispIdAttribute>().Value, implemented.GetCustomAttribute<DispIdAttribute>().Value);
        }
    }
}
