/*
 * Drives the module's load, unload and teardown gates directly through its static members, and
 * after each call checks the counters, the lock target and the startup state left behind. All
 * tests share that static state. Several therefore re-arm the gate with ResetTeardownStarted
 * before relying on it, and put slots or the startup state back at the end so later tests start
 * from known values.
 */
extern alias part006;
using System;
using Xunit;
using M = part006::Module1;
using NativeContext = part006::NativeContext;
using NativeContextGuard = part006::NativeContextGuard;
using StartupState = part006::__enative_startup_state;

public class CalibrationLoadTests
{
    [Fact]
    public unsafe void TheModuleLoadsThenUnloadsOnItsUnloadEvent()
    {
        // A local int serves as the native context slot; ReleaseHandle at the end writes it back
        // to 0, which the last assertion checks.
        int context = 0;
        M.ResetTeardownStarted();
        Assert.True(M.ShouldUnload());
        M.ReserveHandle((NativeContext*)&context);
        M.RunProtected((NativeContext*)&context);
        Assert.False(M.ShouldUnload());
        Assert.True(M.HasLockTarget());
        // After RunProtected the lock count stands at 2; the unload event below leaves no lock
        // target at all.
        Assert.Equal(2, M.lockCount);

        // A static of the module: made now, its UnloadStep registered to run at unload.
        M.InitHandle(null);
        // Running the sequence before the event still leaves moduleContext at 1; only
        // OnUnloadEvent brings it to 0.
        M.RunUnloadSequence();
        Assert.Equal(1, M.moduleContext);

        // With the gate armed by ResetTeardownStarted, the event returns context, lock target,
        // domain count and startup state to their unloaded values, and ShouldUnload turns true
        // again.
        M.OnUnloadEvent(null, EventArgs.Empty);
        Assert.Equal(0, M.moduleContext);
        Assert.False(M.HasLockTarget());
        Assert.Equal(0, M.activeDomainCount);
        Assert.Equal(StartupState.__uninitialized, M.nativeStartupState);
        Assert.True(M.ShouldUnload());
        M.ReleaseHandle((NativeContext*)&context);
        Assert.Equal(0, context);
    }

    [Fact]
    public unsafe void TeardownRunsOnceUntilItsGateIsReset()
    {
        int context = 0;
        NativeContext* c = M.ReserveHandle((NativeContext*)&context);
        M.ResetTeardownStarted();
        M.RunProtected(c);
        M.OnUnloadEvent(null, EventArgs.Empty);
        // Two events back to back still leave the domain count at 0.
        M.OnUnloadEvent(null, EventArgs.Empty);
        Assert.Equal(0, M.activeDomainCount);

        // Loaded again, the module stays loaded until ResetTeardownStarted re-arms the gate.
        M.RunProtected(c);
        M.OnUnloadEvent(null, EventArgs.Empty);
        Assert.False(M.ShouldUnload());
        M.ResetTeardownStarted();
        M.OnUnloadEvent(null, EventArgs.Empty);
        Assert.True(M.ShouldUnload());
        Assert.Equal(0, M.activeDomainCount);

        // ResetTeardownArmed closes the gate even when it is armed.
        M.ResetTeardownStarted();
        M.RunProtected(c);
        M.ResetTeardownArmed();
        M.OnUnloadEvent(null, EventArgs.Empty);
        // A count of 1 shows the event skipped teardown once the gate was closed after arming.
        Assert.Equal(1, M.activeDomainCount);

        // The failure path tears down without the gate.
        M.OnUnloadException(c, new InvalidOperationException());
        Assert.True(M.ShouldUnload());
        Assert.False(M.HasLockTarget());
        Assert.Equal(0, M.activeDomainCount);
        M.ReleaseHandle(c);
    }

    [Fact]
    public unsafe void ABlockEntersTheContextOnlyWhenItsStatusIsSet()
    {
        long guard = 0;
        M.InitContextGuard((NativeContextGuard*)&guard);
        // The context exists now, so the second block finds a nonzero status and enters it.
        M.InitContextGuard((NativeContextGuard*)&guard);
        // The 8-byte guard is read as two ints: the status first, then the address of the context
        // int in the second.
        int* status = (int*)&guard;
        int* context = (int*)(nint)status[1];
        Assert.Equal(1, *context);
        *status = 0;
        // With status 0 disposing leaves the context at 1; with status 1 it drops to 0, so the
        // status decides whether the block leaves the context.
        M.DisposeContextGuard((NativeContextGuard*)&guard);
        Assert.Equal(1, *context);
        *status = 1;
        M.DisposeContextGuard((NativeContextGuard*)&guard);
        Assert.Equal(0, *context);
    }

    [Fact]
    public void TheLockTargetGoesWhenTheCountReturnsToZero()
    {
        // Before InitLockState, TryEnterLock fails; after it, the shared buffer handle is still
        // null and the lock can be entered and left.
        Assert.False(M.TryEnterLock());
        Assert.True(M.EnsureLockState());
        M.InitLockState();
        Assert.Null(M.GetSharedBufferHandle());
        Assert.True(M.TryEnterLock());
        Assert.True(M.TryExitLock());
        // Two LeaveCounter calls are needed: after the first the target remains, after the second
        // it is gone and TryExitLock fails.
        M.LeaveCounter();
        Assert.True(M.HasLockTarget());
        M.LeaveCounter();
        Assert.False(M.HasLockTarget());
        Assert.False(M.TryExitLock());
    }

    [Fact]
    public unsafe void StartupStateGoesBackOnlyWhenTheStartupLockWasHeld()
    {
        M.nativeInitialized = true;
        M.nativeStartupState = StartupState.__initialized;
        M.startupLockHeld = false;
        // TeardownProcess returns 0 and clears nativeInitialized, but with startupLockHeld false
        // the startup state stays initialized; the last line puts it back for later tests.
        Assert.Equal(0, M.TeardownProcess(null));
        Assert.Equal(StartupState.__initialized, M.nativeStartupState);
        Assert.False(M.nativeInitialized);
        M.nativeStartupState = StartupState.__uninitialized;
    }

    /// <summary>
    /// With the secondary at 0 both primaries shown give true; with it at uint.MaxValue the primary
    /// decides, 1 giving false and 5 giving true.
    /// </summary>
    [Theory]
    [InlineData(uint.MaxValue, 0u, true)]
    [InlineData(1u, 0u, true)]
    [InlineData(1u, uint.MaxValue, false)]
    [InlineData(5u, uint.MaxValue, true)]
    public void AllDeadFlagsClearFollowsBothSlots(uint primary, uint secondary, bool expected)
    {
        M.primarySlot = primary;
        M.secondarySlot = secondary;
        Assert.Equal(expected, M.AllDeadFlagsClear());
        // Both slots go back to 0 after each case so no later case sees them.
        M.primarySlot = 0;
        M.secondarySlot = 0;
    }
}
