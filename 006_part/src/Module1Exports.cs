/*
 * Exposes calibration error-correction manager operations to native callers. Each static export
 * turns its pointer arguments into managed objects, forwards the call to the manager that
 * GetManager returns, and converts any result back for the caller. Every export wraps this work in
 * a try block, so exceptions from the forwarded work do not reach the native side. An
 * ErrorCondition is dropped silently, while any other exception becomes an "Unexpected error"
 * entry in the error list of the manager's own reporter, carrying UnexpectedErrorSeverity and the
 * name of the failed operation. On failure the integer getter returns 0 and every bool export
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Agilent.CTD.Calibration;

internal partial class Module1
{
    /// <summary>
    /// Severity passed with every "Unexpected error" entry logged by these exports; changing it
    /// changes the severity of every such report.
    /// </summary>
    private const ErrorEnumeration UnexpectedErrorSeverity = ErrorEnumeration.Error;

    /// <summary>
    /// Hands the object held by the vnaSystem root to the manager. Unwrap runs before the setter,
    /// so a failure in either one is logged under the VnaSystem.set name.
    /// </summary>
    internal static unsafe void SetVnaSystem(GcRoot* manager, ObjectRoot* vnaSystem)
    {
        try
        {
            GetManager(manager).SetVnaSystem(Unwrap(vnaSystem));
        }
        catch (Exception ex)
        {
            // An ErrorCondition is swallowed here without adding an entry. Only other exception
            // types are added to the list.
            if (!(ex is ErrorCondition))
            {
                // Recovers the manager directly from the root rather than through GetManager. The
                // first int at the root's address is used as the GCHandle value, and its Target is
                // cast to ErrorCorrectionManager. If the cast, GetErrorReporter or GetErrorList
                // throws, that exception is not caught by this method.
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.VnaSystem.set"));
            }
        }
    }

    /// <summary>
    /// Replaces the reporter the manager writes to. The catch block asks the manager for its
    /// reporter, so a failure here is logged to whatever reporter the manager holds after the
    /// failed call.
    /// </summary>
    internal static unsafe void SetErrorReporter(GcRoot* manager, ReporterRoot* reporter)
    {
        try
        {
            GetManager(manager).SetErrorReporter(Unwrap(reporter));
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.ErrorReporter.set"));
            }
        }
    }

    /// <summary>
    /// Returns the manager's delta average factor. After a caught exception the caller gets 0, so a
    /// return of 0 means either a stored zero or a failed read.
    /// </summary>
    internal static unsafe int GetDeltaAverageFactor(GcRoot* manager)
    {
        try
        {
            return GetManager(manager).GetDeltaAverageFactor();
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.DeltaAverageFactor.get"));
            }
            return 0;
        }
    }

    /// <summary>
    /// Passes factor through unchanged, and no range check is made at this layer. The export
    /// returns nothing, so a rejection shows up only as a logged entry or a swallowed
    /// ErrorCondition.
    /// </summary>
    internal static unsafe void SetDeltaAverageFactor(GcRoot* manager, int factor)
    {
        try
        {
            GetManager(manager).SetDeltaAverageFactor(factor);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.DeltaAverageFactor.set"));
            }
        }
    }

    internal static unsafe void SetTwoPortCalStrategyPriority(GcRoot* manager, NativeStringArray* priority)
    {
        try
        {
            // Copies the converted array into a new List<string> that keeps the array's order, so
            // the manager receives its own list and not the array ToStringArray produced.
            GetManager(manager).SetTwoPortCalStrategyPriority(new List<string>(ToStringArray(priority)));
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.TwoPortCalStrategyPriority.set"));
            }
        }
    }

    /// <summary>
    /// Uses the same array-to-list conversion as the two-port cal priority export, but sets the
    /// ECal priority list. The two lists are set by separate manager calls.
    /// </summary>
    internal static unsafe void SetTwoPortECalStrategyPriority(GcRoot* manager, NativeStringArray* priority)
    {
        try
        {
            GetManager(manager).SetTwoPortECalStrategyPriority(new List<string>(ToStringArray(priority)));
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.TwoPortECalStrategyPriority.set"));
            }
        }
    }

    internal static unsafe void SetTwoPortCalsDualReflectometerOnly(GcRoot* manager, NativeStringSet* calTypes)
    {
        try
        {
            // The native set is first turned into an array by ToStringArray, and a Set<string> is
            // then built from that array before it reaches the manager.
            GetManager(manager).SetTwoPortCalsDualReflectometerOnly(new Agilent.CTD.Utility.Set<string>(ToStringArray(calTypes)));
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.TwoPortCalsDualReflectometerOnly.set"));
            }
        }
    }

    /// <summary>
    /// The U1 attributes marshal the bool result and the state argument as one byte instead of the
    /// default four-byte BOOL. The native declaration must use one-byte booleans to match.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetConnectionPreMeasureState(GcRoot* manager, int connection, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        try
        {
            // Returns the manager's result directly. The catch path also returns false, so the
            // return value alone cannot tell a refused request from a failed call.
            return GetManager(manager).SetConnectionPreMeasureState(connection, state);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.SetConnectionPreMeasureState"));
            }
            return false;
        }
    }

    /// <summary>
    /// Forwards the connection number unchanged and returns the manager's answer, or false after a
    /// logged or swallowed exception.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetStandardOrientationFromConnection(GcRoot* manager, int connection)
    {
        try
        {
            return GetManager(manager).SetStandardOrientationFromConnection(connection);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.SetStandardOrientationFromConnection"));
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same pattern as the other per-connection exports: the int goes through
    /// unchanged, and false is returned if the manager call throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetMeasurementTriggersComplete(GcRoot* manager, int connection)
    {
        try
        {
            return GetManager(manager).SetMeasurementTriggersComplete(connection);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.SetMeasurementTriggersComplete"));
            }
            return false;
        }
    }

    internal static unsafe void InitializeTestsetInterface(GcRoot* manager, TestsetState* testset)
    {
        try
        {
            ITestsetInterface wrapper;
            // A null test-set pointer is not wrapped. The manager receives a null interface, while
            // a non-null pointer gets a TestsetHandle around it.
            if (testset != null)
            {
                // The wrapper is built with false as its second argument: it does not own the
                // native test set, so disposing it leaves the test set alone.
                wrapper = new TestsetHandle(testset, false);
            }
            else
            {
                wrapper = null;
            }
            GetManager(manager).InitializeTestsetInterface(wrapper);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.InitializeTestsetInterface"));
            }
        }
    }

    /// <summary>
    /// The five ints are forwarded in the same positions. This layer neither checks nor reorders
    /// them, so any validation happens in the manager.
    /// </summary>
    internal static unsafe void ComputeSwitchMatchCorrection(GcRoot* manager, int first, int second, int third, int fourth, int fifth)
    {
        try
        {
            GetManager(manager).ComputeSwitchMatchCorrection(first, second, third, fourth, fifth);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.ComputeSwitchMatchCorrection"));
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AppendConnection(GcRoot* manager, GcRoot* connection, int index, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        try
        {
            // The connection root is resolved with GetConnection, and index and flag are passed as
            // given. The result is false both when the manager declines and when an exception is
            // caught.
            return GetManager(manager).AppendConnection(GetConnection(connection), index, flag);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.AppendConnection"));
            }
            return false;
        }
    }

    /// <summary>
    /// Resolves the connections root with the same GetConnection helper that AppendConnection uses
    /// for a single connection. The flag is passed through, and no result reaches the caller.
    /// </summary>
    internal static unsafe void AppendConnectionList(GcRoot* manager, GcRoot* connections, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        try
        {
            GetManager(manager).AppendConnectionList(GetConnection(connections), flag);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.AppendConnectionList"));
            }
        }
    }

    /// <summary>
    /// Reports whether switch correction is available for the three ints. A caught failure also
    /// returns false, so it reads the same as unavailable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSwitchCorrectionAvailable(GcRoot* manager, int first, int second, int third)
    {
        try
        {
            return GetManager(manager).IsSwitchCorrectionAvailable(first, second, third);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.IsSwitchCorrectionAvailable"));
            }
            return false;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetValidatedListOfCalMethods(GcRoot* manager, NativeValueArray* values, NativeStringArray* names, int count, NativeStringArray* calMethods)
    {
        // Starts as null and is filled by the manager through the ref argument.
        string[] methods = null;
        try
        {
            bool result = GetManager(manager).GetValidatedListOfCalMethods(ToValueArray(values), ToStringArray(names), count, ref methods);
            // Copies the returned names into the caller's native array only after the manager call
            // returns. On an exception nothing is copied. If CopyToNative itself throws, the
            // manager's result is dropped and false is returned.
            CopyToNative(methods, calMethods);
            return result;
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.GetValidatedListOfCalMethods"));
            }
            return false;
        }
    }

    /// <summary>
    /// This overload also passes the object held by dataChunk and a flag. It logs under the same
    /// operation name as the shorter overload, so the error entry does not say which of the two
    /// failed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetValidatedListOfCalMethods(GcRoot* manager, NativeValueArray* values, NativeStringArray* names, ObjectRoot* dataChunk, int count, [MarshalAs(UnmanagedType.U1)] bool flag, NativeStringArray* calMethods)
    {
        string[] methods = null;
        try
        {
            // Unwrap is evaluated in the argument list with the other conversions. A failure to
            // resolve dataChunk is therefore caught and logged the same way as a failure inside
            // the manager.
            bool result = GetManager(manager).GetValidatedListOfCalMethods(ToValueArray(values), ToStringArray(names), Unwrap(dataChunk), count, flag, ref methods);
            CopyToNative(methods, calMethods);
            return result;
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.GetValidatedListOfCalMethods"));
            }
            return false;
        }
    }

    /// <summary>
    /// Forwards the connection number and returns the manager's answer. It returns false when the
    /// manager call or GetManager throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RemoveCalStrategies(GcRoot* manager, int connection)
    {
        try
        {
            return GetManager(manager).RemoveCalStrategies(connection);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.RemoveCalStrategies"));
            }
            return false;
        }
    }

    /// <summary>
    /// Takes only the manager. The return type is void, so the native side gets no failure signal
    /// from the call itself.
    /// </summary>
    internal static unsafe void RemoveAllCalStrategies(GcRoot* manager)
    {
        try
        {
            GetManager(manager).RemoveAllCalStrategies();
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.RemoveAllCalStrategies"));
            }
        }
    }

    internal static unsafe void GetAdapterRemovalBaseConnections(GcRoot* manager, NativeStringArray* names, NativeValueArray* values, int count, ObjectRoot* firstDevice, ObjectRoot* secondDevice)
    {
        // Both devices start as null and are set by the manager through ref. The stored values are
        // whatever the manager left in them, including null.
        Agilent.CTD.Calibration.CalStandard.CompositeDevice first = null;
        Agilent.CTD.Calibration.CalStandard.CompositeDevice second = null;
        try
        {
            GetManager(manager).GetAdapterRemovalBaseConnections(ToStringArray(names), ToValueArray(values), count, ref first, ref second);
            // The stores run in order after the manager call succeeds. If the manager throws,
            // neither native root is written. If storing the second device throws, the first root
            // has already been written.
            StoreObject(firstDevice, first);
            StoreObject(secondDevice, second);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.GetAdapterRemovalBaseConnections"));
            }
        }
    }

    /// <summary>
    /// Forwards the connection number. Like the other void exports, it reports failure only through
    /// the manager's error list or by swallowing an ErrorCondition.
    /// </summary>
    internal static unsafe void RemoveCalStandardSelections(GcRoot* manager, int connection)
    {
        try
        {
            GetManager(manager).RemoveCalStandardSelections(connection);
        }
        catch (Exception ex)
        {
            if (!(ex is ErrorCondition))
            {
                GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)manager));
                ((ErrorCorrectionManager)handle.Target).GetErrorReporter().GetErrorList().Add(new ErrorCondition(string.Concat("Unexpected error: ", ex.Message), UnexpectedErrorSeverity, "ErrorCorrectionManager.RemoveCalStandardSelections"));
            }
        }
    }
}
