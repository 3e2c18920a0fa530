/*
 * Drives one ErrorCorrectionManager and the shared cal kit controller through Module1's exports in
 * a fixed order. The order is: the module context, the reporter and VNA roots, settings and
 * strategy priorities, connections, switch corrections, cal method queries, adapter removal, cal
 * kit options, frequency lines and native int vectors. Every manager call takes the same GcRoot,
 * which is a GCHandle to the manager written into its first four bytes. One ReportError instance
 * is handed to both the manager and the cal kit controller, so the list printed last holds what
 * either of them reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Agilent.CTD.Calibration;

// Does the native host's part for 006: makes the roots and native arrays from the values given
// as name=value arguments, calls the bridge's exports with them and prints what came back, then
// the error lists.
static class Program
{
    /// <summary>
    /// Filled once at the start of Main; every Get reads it, so no helper may run before that.
    /// </summary>
    static Dictionary<string, string> options;

    /// <summary>
    /// An absent name yields "", so List gives an empty array for it while int.Parse, double.Parse
    /// and bool.Parse on it throw FormatException.
    /// </summary>
    static string Get(string name) => options.TryGetValue(name, out string value) ? value : "";

    /// <summary>
    /// Empty pieces are dropped: "a,,b" gives ["a", "b"] and "" gives no items.
    /// </summary>
    static string[] List(string name) => Get(name).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// "1,2,3" gives [1, 2, 3]; any piece that is not an integer throws FormatException.
    /// </summary>
    static int[] Ints(string name) => List(name).Select(int.Parse).ToArray();

    /// <summary>
    /// Allocates a normal GCHandle to the target, which keeps it alive while the handle exists, and
    /// stores the handle's value as an int in the first four bytes of a zeroed T. T must be at
    /// least four bytes, and the handle is not freed here.
    /// </summary>
    static unsafe T Root<T>(object target) where T : unmanaged
    {
        T root = default;
        *(int*)&root = (int)GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return root;
    }

    /// <summary>
    /// The native layout of the array is filled by CopyToNative; this only gives it a zeroed record
    /// to fill.
    /// </summary>
    static unsafe NativeStringArray Strings(string[] items)
    {
        NativeStringArray array = default;
        Module1.CopyToNative(items, &array);
        return array;
    }

    /// <summary>
    /// Builds a vector record by hand: begin at +4, end at +8 and capacity end at +12, with
    /// capacity equal to end so the vector is full.
    /// </summary>
    static unsafe NativeValueArray Values(int[] items)
    {
        NativeValueArray array = default;
        // Asks for four bytes per int plus four more. Three ports give a 16-byte block, with end =
        // begin + 12.
        uint block = (uint)Module1.AllocateBlock((uint)items.Length * 4 + 4);
        Marshal.Copy(items, 0, (IntPtr)block, items.Length);
        *(int*)((byte*)&array + 4) = (int)block;
        *(int*)((byte*)&array + 8) = (int)(block + (uint)items.Length * 4);
        *(int*)((byte*)&array + 12) = *(int*)((byte*)&array + 8);
        return array;
    }

    /// <summary>
    /// Parses "start:stop:points", then adds a segment to the line and frees the segment; adding
    /// must come before the free.
    /// </summary>
    static unsafe void AddSegment(NativeLine* line, string text, bool backwards)
    {
        // "1e9:2e9:201" gives [1e9, 2e9, 201]; fewer than three pieces makes s[2] throw
        // IndexOutOfRangeException.
        double[] s = text.Split(':').Select(double.Parse).ToArray();
        NativeSegment segment = default;
        // Backwards swaps start and stop, so the example becomes 2e9 to 1e9 with 201 points; the
        // point count is truncated to int.
        Module1.AllocSegment(&segment, backwards ? s[1] : s[0], backwards ? s[0] : s[1], (int)s[2]);
        Module1.AddLineSegment(line, &segment);
        Module1.FreeSegment(&segment);
    }

    static unsafe void Main(string[] args)
    {
        // Splits each argument at its first '=' only: "a=b=c" gives key a with value "b=c", and
        // "flag" gives "". A repeated name makes ToDictionary throw ArgumentException.
        options = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
        // The module is loaded before any call; its unload handler runs when the process exits.
        NativeContext context = default;
        Module1.ReserveHandle(&context);
        Module1.RunProtected(&context);
        // Prints true when ShouldUnload answers false.
        Console.WriteLine("Module loaded: {0}", !Module1.ShouldUnload());
        ErrorCorrectionManager manager = new ErrorCorrectionManager();
        GcRoot root = Root<GcRoot>(manager);
        ReportError reporter = new ReportError();
        ReporterRoot reporterRoot = Root<ReporterRoot>(reporter);
        // Set before any other manager call, so that errors the manager adds to its reporter land
        // in the list printed at the end.
        Module1.SetErrorReporter(&root, &reporterRoot);
        ObjectRoot vna = Root<ObjectRoot>(Get("vna"));
        Module1.SetVnaSystem(&root, &vna);

        Module1.SetDeltaAverageFactor(&root, int.Parse(Get("factor")));
        Console.WriteLine("Delta average factor: {0}", Module1.GetDeltaAverageFactor(&root));
        NativeStringArray priority = Strings(List("priority"));
        Module1.SetTwoPortCalStrategyPriority(&root, &priority);
        NativeStringArray eCalPriority = Strings(List("ecal-priority"));
        Module1.SetTwoPortECalStrategyPriority(&root, &eCalPriority);
        NativeStringArray dualOnly = Strings(List("dual-only"));
        // The string array record is passed where a string set is read; the manager keeps the set
        // it is given.
        Module1.SetTwoPortCalsDualReflectometerOnly(&root, (NativeStringSet*)&dualOnly);

        // Connections: each one named is appended at the end and has its states set.
        string[] connections = List("connections");
        for (int i = 0; i < connections.Length; i++)
        {
            GcRoot connection = Root<GcRoot>(connections[i]);
            // Index i equals the number of connections already kept, and replace is false, so the
            // manager's Insert appends each one in argument order.
            Console.WriteLine("AppendConnection {0}: {1}", connections[i], Module1.AppendConnection(&root, &connection, i, false));
        }
        // Each index must name a connection appended above, or the manager's list indexer throws.
        // The three setters answer whether the state changed, and RemoveCalStandardSelections
        // clears orientation and triggers again. As a result, an index given twice prints true,
        // true, true the first time and false, true, true the second.
        foreach (int i in Ints("measure"))
        {
            Console.WriteLine("Connection {0}: pre-measure state set {1}, orientation set {2}, triggers complete {3}", i,
                Module1.SetConnectionPreMeasureState(&root, i, true), Module1.SetStandardOrientationFromConnection(&root, i),
                Module1.SetMeasurementTriggersComplete(&root, i));
            Module1.RemoveCalStandardSelections(&root, i);
        }

        // The switch correction is asked for once without a test set and once with one.
        int[] path = Ints("switch");
        // Four bytes stand for the test set; only the null or non-null pointer matters to the
        // manager's checks.
        TestsetState* testset = (TestsetState*)Module1.AllocateBlock(4);
        foreach (bool withTestset in new[] { false, true })
        {
            Module1.InitializeTestsetInterface(&root, withTestset ? testset : null);
            // With no test set, the manager adds an ErrorCondition to the reporter's list before
            // it throws, so that error shows in the final list; with one, the path's triple is
            // recorded.
            Module1.ComputeSwitchMatchCorrection(&root, path[0], path[1], path[2], 0, 0);
            // The "switch" value must hold at least three ints. Availability is false on the first
            // pass and true on the second for the same channel and ports.
            Console.WriteLine("Switch correction {0} with{1} a test set: {2}", string.Join(",", path), withTestset ? "" : "out",
                Module1.IsSwitchCorrectionAvailable(&root, path[0], path[1], path[2]));
        }

        NativeValueArray ports = Values(Ints("ports"));
        NativeStringArray methods = Strings(List("methods"));
        NativeStringArray valid = default;
        int portCount = int.Parse(Get("port-count"));
        // Returns the methods the priority holds, in priority order, or all distinct methods asked
        // for while no priority is set. If fewer distinct ports are given than port-count, the
        // list is empty: ports 1,1,2 with port-count 3 give 2 < 3, so found is false.
        bool found = Module1.GetValidatedListOfCalMethods(&root, &ports, &methods, portCount, &valid);
        Console.WriteLine("Cal methods ({0}): {1}", found, string.Join(", ", Module1.ToStringArray(&valid)));
        ObjectRoot eCal = Root<ObjectRoot>("ECal");
        // The ECal root is non-null, so the ECal priority ranks the methods. Because
        // dualReflectometer is false, any method in the dual-only set is dropped.
        found = Module1.GetValidatedListOfCalMethods(&root, &ports, &methods, &eCal, portCount, false, &valid);
        Console.WriteLine("ECal methods without a dual reflectometer ({0}): {1}", found, string.Join(", ", Module1.ToStringArray(&valid)));
        // Removes the first cal strategy and answers false when the priority is already empty. If
        // it empties the priority, the next query falls back to all methods asked for.
        Console.WriteLine("RemoveCalStrategies 0: {0}", Module1.RemoveCalStrategies(&root, 0));
        found = Module1.GetValidatedListOfCalMethods(&root, &ports, &methods, portCount, &valid);
        Console.WriteLine("Cal methods after it ({0}): {1}", found, string.Join(", ", Module1.ToStringArray(&valid)));
        Module1.RemoveAllCalStrategies(&root);

        NativeStringArray standards = Strings(List("standards"));
        ObjectRoot first = Root<ObjectRoot>(null);
        ObjectRoot second = Root<ObjectRoot>(null);
        // Both roots start as handles to null and stay so with fewer than two standards. Five
        // standards split as the first two and the last three, each standard paired with the port
        // at the same index.
        Module1.GetAdapterRemovalBaseConnections(&root, &standards, &ports, List("standards").Length, &first, &second);
        Console.WriteLine("Adapter removal base devices: {0} and {1}", Module1.Unwrap(&first), Module1.Unwrap(&second));

        // The cal kit manager's options.
        ObjectSlot* slot = Module1.GetSharedSlot();
        // The same reporter again, so the cal kit controller's errors join the one list printed
        // last.
        ErrorReporterSlot kitReporter = Root<ErrorReporterSlot>(reporter);
        Console.WriteLine("Cal kit manager reporter set: {0}", Module1.TrySetErrorReporter(slot, &kitReporter));
        // bool.Parse takes only "true" or "false", in any case.
        Module1.TrySetShorthandConnectorGenders(slot, bool.Parse(Get("shorthand-genders")));
        Module1.TrySetXmlSaveAllowed(slot, bool.Parse(Get("xml-save")));
        Console.WriteLine("Shorthand connector genders: {0}, XML save of ECal kits: {1}", Module1.TryGetShorthandConnectorGenders(slot), Module1.TryGetXmlSaveAllowed(slot));

        // A frequency line from the segments given as start:stop:points, matched against the same
        // line run backwards.
        NativeLine line = default, backwards = default;
        Module1.AllocLine(&line);
        // The backwards line takes the segments in reverse order, each with start and stop
        // swapped: "1:2:3,2:4:5" gives 4 to 2 with 5 points, then 2 to 1 with 3 points.
        Module1.AllocLine(&backwards);
        foreach (string text in List("segments"))
        {
            AddSegment(&line, text, false);
        }
        foreach (string text in List("segments").Reverse())
        {
            AddSegment(&backwards, text, true);
        }
        double start, stop;
        // GetLineRange writes start and stop through the pointers; both are unassigned until then.
        Module1.GetLineRange(&line, &start, &stop);
        int number = int.Parse(Get("freq-no"));
        Console.WriteLine("Line: {0} segments, {1} frequencies from {2} to {3}, valid {4}; frequency {5}: {6}", Module1.GetLineSegmentCount(&line),
            Module1.GetLineFrequencyCount(&line), start, stop, Module1.LineIsValid(&line), number, Module1.GetLineValue(&line, number));
        bool reversed;
        // Compares the line with its reverse within the tolerance; reversed is written by the
        // call.
        Console.WriteLine("Matches the backwards line: {0}, reversed {1}", Module1.EvaluateLine(&line, &backwards, double.Parse(Get("tolerance")), &reversed), reversed);

        // Int arrays copied into a native vector of int vectors.
        int[][] arrays = Get("int-arrays").Split(';').Select(a => a.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()).ToArray();
        // A 16-byte record with begin, end and capacity zeroed, so AssignIntArrays starts from an
        // empty vector.
        int* storage = (int*)Module1.AllocateBlock(16);
        storage[1] = storage[2] = storage[3] = 0;
        // An absent or empty value still gives one empty array, because "".Split(';') yields one
        // empty piece. For example, "1,2;3" gives {1,2} and {3}.
        Module1.AssignIntArrays(arrays, (IntArrayStorage*)storage);
        // Walks the 16-byte records from begin to end. Each record is itself an int vector whose
        // count is (end − begin) / 4.
        for (int record = storage[1]; record != storage[2]; record += 16)
        {
            int* ints = (int*)record;
            Console.WriteLine("Native int vector: {0}", string.Join(",", Enumerable.Range(0, (ints[2] - ints[1]) / 4).Select(i => ((int*)ints[1])[i])));
        }

        Console.WriteLine("Errors:");
        // Holds every condition reported through the shared reporter, including the switch
        // correction asked for without a test set.
        foreach (ErrorCondition error in reporter.GetErrorList())
        {
            Console.WriteLine("  {0} {1}: {2}", error.Severity, error.Source, error.Message);
        }
    }
}
