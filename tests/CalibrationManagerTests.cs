/*
 * Calls the exported bridge functions the way a native caller would. Managed objects are held by
 * GCHandles packed into small root structs, and string and int arrays are built in native memory.
 * Each export is then checked for what it passes to the manager or writes back, as a return value
 * or into native arrays and roots read out with ToStringArray and Unwrap. Failures are checked
 * through the error reporter the manager or controller holds.
 */
extern alias part006;
using System;
using System.Runtime.InteropServices;
using Agilent.CTD.Calibration;
using Xunit;
using GcRoot = part006::GcRoot;
using M = part006::Module1;
using NativeStringArray = part006::NativeStringArray;
using NativeStringSet = part006::NativeStringSet;
using NativeValueArray = part006::NativeValueArray;
using ObjectRoot = part006::ObjectRoot;
using ObjectSlot = part006::ObjectSlot;
using ErrorReporterSlot = part006::ErrorReporterSlot;
using ReporterRoot = part006::ReporterRoot;
using TestsetState = part006::TestsetState;

public class CalibrationManagerTests
{
    // The native host's part: a gcroot on an object, and the arrays it hands over.
    private static unsafe T Root<T>(object target) where T : unmanaged
    {
        // The GCHandle's value is written as an int into the struct's first four bytes, where the
        // root keeps its handle.
        T root = default;
        *(int*)&root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return root;
    }

    private static unsafe NativeStringArray Strings(params string[] items)
    {
        NativeStringArray array = default;
        // CopyToNative fills the native array struct from the managed strings.
        M.CopyToNative(items, &array);
        return array;
    }

    private static unsafe NativeValueArray Values(params int[] items)
    {
        NativeValueArray array = default;
        // The block's address comes back from AllocateBlock and the ints are copied in. The words
        // at offsets 4 and 8 then get the start and one-past-end address, and offset 12 repeats
        // the end; for two ints the end is block + 8.
        uint block = (uint)M.AllocateBlock((uint)items.Length * 4);
        Marshal.Copy(items, 0, (IntPtr)block, items.Length);
        *(int*)((byte*)&array + 4) = (int)block;
        *(int*)((byte*)&array + 8) = (int)(block + (uint)items.Length * 4);
        *(int*)((byte*)&array + 12) = *(int*)((byte*)&array + 8);
        return array;
    }

    [Fact]
    public unsafe void ExportsHandTheManagerManagedValuesAndReturnCalMethodsToNative()
    {
        ErrorCorrectionManager manager = new ErrorCorrectionManager();
        GcRoot root = Root<GcRoot>(manager);
        // Setter and getter go through the same root, so reading 8 back shows both reach one
        // manager.
        M.SetDeltaAverageFactor(&root, 8);
        NativeStringArray priority = Strings("TRL", "SOLT with unknown thru");
        M.SetTwoPortCalStrategyPriority(&root, &priority);
        NativeValueArray ports = Values(1, 2);
        NativeStringArray asked = Strings("SOLT with unknown thru", "QSOLT", "TRL");
        NativeStringArray methods = Strings("old", "old", "old");

        Assert.Equal(8, M.GetDeltaAverageFactor(&root));
        // Of the three asked methods only the two in the priority list come back, in priority
        // order, replacing the three "old" entries.
        Assert.True(M.GetValidatedListOfCalMethods(&root, &ports, &asked, 2, &methods));
        Assert.Equal(new[] { "TRL", "SOLT with unknown thru" }, M.ToStringArray(&methods));

        // A second answer replaces the first in the same native array.
        NativeValueArray onePort = Values(1, 1);
        // Ports 1 and 1 give false and an empty list, and nothing is logged to the manager's
        // reporter.
        Assert.False(M.GetValidatedListOfCalMethods(&root, &onePort, &asked, 2, &methods));
        Assert.Empty(M.ToStringArray(&methods));
        Assert.Empty(manager.GetErrorReporter().GetErrorList());
    }

    [Fact]
    public unsafe void ECalOverloadTakesTheDataChunkAndTheDualReflectometerSet()
    {
        GcRoot root = Root<GcRoot>(new ErrorCorrectionManager());
        NativeStringArray priority = Strings("ECal SOLT", "ECal TRL");
        M.SetTwoPortECalStrategyPriority(&root, &priority);
        NativeStringArray dualOnly = Strings("ECal TRL", "ECal TRL");
        // The string array is reinterpreted as the set type, so its two equal entries go in
        // through the set pointer.
        M.SetTwoPortCalsDualReflectometerOnly(&root, (NativeStringSet*)&dualOnly);
        NativeValueArray ports = Values(1, 2);
        NativeStringArray asked = Strings("ECal TRL", "ECal SOLT");
        // The ECal data chunk is a rooted plain object.
        ObjectRoot eCal = Root<ObjectRoot>(new object());
        NativeStringArray methods = default;

        // With the flag false only ECal SOLT comes back; with it true, ECal TRL, listed as
        // dual-reflectometer only, is added after it.
        Assert.True(M.GetValidatedListOfCalMethods(&root, &ports, &asked, &eCal, 2, false, &methods));
        Assert.Equal(new[] { "ECal SOLT" }, M.ToStringArray(&methods));
        Assert.True(M.GetValidatedListOfCalMethods(&root, &ports, &asked, &eCal, 2, true, &methods));
        Assert.Equal(new[] { "ECal SOLT", "ECal TRL" }, M.ToStringArray(&methods));
    }

    [Fact]
    public unsafe void AdapterRemovalDevicesAreStoredIntoTheNativeRoots()
    {
        GcRoot root = Root<GcRoot>(new ErrorCorrectionManager());
        NativeStringArray names = Strings("3.5mm", "N-type");
        NativeValueArray ports = Values(1, 2);
        // Both output roots start with null targets; the export stores the devices into them, and
        // Unwrap reads them back as name@port.
        ObjectRoot first = Root<ObjectRoot>(null);
        ObjectRoot second = Root<ObjectRoot>(null);

        M.GetAdapterRemovalBaseConnections(&root, &names, &ports, 2, &first, &second);

        Assert.Equal("3.5mm@1", M.Unwrap(&first).ToString());
        Assert.Equal("N-type@2", M.Unwrap(&second).ToString());
    }

    [Fact]
    public unsafe void UnexpectedErrorGoesToTheReporterWithTheExportsSourceAndGivesFalse()
    {
        ErrorCorrectionManager manager = new ErrorCorrectionManager();
        GcRoot root = Root<GcRoot>(manager);
        ReportError reporter = new ReportError();
        ReporterRoot reporterRoot = Root<ReporterRoot>(reporter);
        M.SetErrorReporter(&root, &reporterRoot);
        GcRoot connection = Root<GcRoot>(new object());
        // Only index 0 exists after this append, so index 1 below fails.
        Assert.True(M.AppendConnection(&root, &connection, 0, false));
        Assert.True(M.SetConnectionPreMeasureState(&root, 0, true));

        // The failing call returns false, and the caught exception is logged once with the
        // "Unexpected error: " prefix, the export's source name and Error severity.
        Assert.False(M.SetConnectionPreMeasureState(&root, 1, true));

        ErrorCondition error = Assert.Single(reporter.GetErrorList());
        Assert.StartsWith("Unexpected error: ", error.Message);
        Assert.Equal("ErrorCorrectionManager.SetConnectionPreMeasureState", error.Source);
        Assert.Equal(ErrorEnumeration.Error, error.Severity);
    }

    [Fact]
    public unsafe void ErrorConditionIsPassedOverWithoutANewEntry()
    {
        ErrorCorrectionManager manager = new ErrorCorrectionManager();
        GcRoot root = Root<GcRoot>(manager);

        // No testset is set, so the call raises an error condition of its own, which reaches the
        // reporter as the single entry without the unexpected-error wrapper.
        M.ComputeSwitchMatchCorrection(&root, 1, 1, 2, 0, 0);

        ErrorCondition error = Assert.Single(manager.GetErrorReporter().GetErrorList());
        Assert.DoesNotContain("Unexpected error", error.Message);
    }

    [Fact]
    public unsafe void NullNativeTestsetReachesTheManagerAsNull()
    {
        GcRoot root = Root<GcRoot>(new ErrorCorrectionManager());
        // A four-byte native block serves as the testset state.
        TestsetState* testset = (TestsetState*)M.AllocateBlock(4);
        M.InitializeTestsetInterface(&root, testset);
        M.ComputeSwitchMatchCorrection(&root, 1, 1, 2, 0, 0);
        Assert.True(M.IsSwitchCorrectionAvailable(&root, 1, 1, 2));

        // Passing null clears the testset on the manager, so the correction computed before is no
        // longer available.
        M.InitializeTestsetInterface(&root, null);

        Assert.False(M.IsSwitchCorrectionAvailable(&root, 1, 1, 2));
        // The handle is made owning; disposing twice is allowed, and after the first call it
        // reports a null handle.
        var owner = new part006::TestsetHandle(testset, true);
        owner.Dispose();
        Assert.True(owner.IsNullHandle());
        owner.Dispose();
    }

    [Fact]
    public unsafe void CalKitManagerBridgeSharesOneControllerAndSetsItsOptions()
    {
        // GetSharedSlot returns the same pointer each time, so both CalKitManager tests work on
        // one controller and settings made in one are visible in the other.
        ObjectSlot* slot = M.GetSharedSlot();
        Assert.True(slot == M.GetSharedSlot());
        ReportError reporter = new ReportError();
        ErrorReporterSlot reporterSlot = Root<ErrorReporterSlot>(reporter);

        // Each setter returns true on success, and each getter reads back the last value set,
        // checked for both settings in both directions.
        Assert.True(M.TrySetErrorReporter(slot, &reporterSlot));
        Assert.True(M.TrySetShorthandConnectorGenders(slot, true));
        Assert.True(M.TrySetXmlSaveAllowed(slot, false));
        Assert.True(M.TryGetShorthandConnectorGenders(slot));
        Assert.False(M.TryGetXmlSaveAllowed(slot));
        Assert.True(M.TrySetShorthandConnectorGenders(slot, false));
        Assert.True(M.TrySetXmlSaveAllowed(slot, true));
        Assert.False(M.TryGetShorthandConnectorGenders(slot));
        Assert.True(M.TryGetXmlSaveAllowed(slot));
        Assert.Same(reporter, M.ReadObjectSlot(slot).j());
    }

    [Fact]
    public unsafe void CalKitManagerFailureIsReportedThroughTheControllersReporter()
    {
        ObjectSlot* slot = M.GetSharedSlot();
        ReportError reporter = new ReportError();
        ErrorReporterSlot reporterSlot = Root<ErrorReporterSlot>(reporter);
        Assert.True(M.TrySetErrorReporter(slot, &reporterSlot));
        // A rooted string is not a reporter, so setting it fails.
        ErrorReporterSlot notAReporter = Root<ErrorReporterSlot>("not a reporter");

        // The setter returns false and reports through the reporter set just before, under the
        // property's source name.
        Assert.False(M.TrySetErrorReporter(slot, &notAReporter));

        ErrorCondition error = Assert.Single(reporter.GetErrorList());
        Assert.StartsWith("Unexpected error: ", error.Message);
        Assert.Equal("CalKitManager.ErrorReporter.set", error.Source);
    }
}
