/*
 * Exercises frequency segments and lines held through native handles, each handle a 4-byte int
 * slot that the alloc calls fill and FreeSegment clears. Lines are built by adding segments, and
 * the helper frees each temporary segment right after adding it. The tests check the values,
 * ranges, equality, copying and tolerance-based matching the exports compute.
 */
extern alias part006;
using System.Runtime.InteropServices;
using Xunit;
using M = part006::Module1;
using NativeLine = part006::NativeLine;
using NativeSegment = part006::NativeSegment;

public class CalibrationSegmentTests
{
    // Each native handle is one 4-byte slot, as the native side keeps it.
    private static unsafe NativeSegment* Segment(int* slot, double start, double end, int points)
    {
        // Each segment runs from start to end with points evenly spaced frequencies.
        return M.AllocSegment((NativeSegment*)slot, start, end, points);
    }

    private static unsafe NativeLine* Line(int* slot, params double[][] segments)
    {
        NativeLine* line = M.AllocLine((NativeLine*)slot);
        // One slot is reused for every segment: allocated, appended, then freed before the next;
        // each array holds start, end and point count.
        int point = 0;
        foreach (double[] s in segments)
        {
            M.AllocSegment((NativeSegment*)&point, s[0], s[1], (int)s[2]);
            M.AddLineSegment(line, (NativeSegment*)&point);
            M.FreeSegment((NativeSegment*)&point);
        }
        return line;
    }

    private static unsafe void Free(int* slot)
    {
        // FreeSegment serves line slots too, so Free is used for every kind of handle here.
        M.FreeSegment((NativeSegment*)slot);
    }

    [Fact]
    public unsafe void SegmentsAndLinesAreMadeReadAndChangedThroughTheirHandles()
    {
        int first = 0, second = 0, line = 0, copy = 0;
        // Three points from 1e9 to 2e9 are evenly spaced, so point 1 is 1.5e9.
        NativeSegment* a = M.AllocSegmentTyped((NativeSegment*)&first, 1e9, 2e9, 3, (NativeSegment.EMSegmentType)2);
        Assert.Equal((NativeSegment.EMSegmentType)2, M.GetSegmentType(a));
        Assert.Equal(3, M.GetSegmentPointCount(a));
        Assert.Equal(1.5e9, M.GetSegmentValue(a, 1));
        double start = 0, end = 0;
        M.GetSegmentRange(a, &start, &end);
        Assert.Equal((1e9, 2e9), (start, end));
        NativeSegment* b = Segment(&second, 3e9, 4e9, 2);
        Assert.Equal(3e9, M.GetSegmentStart(b));
        Assert.Equal(4e9, M.GetSegmentEnd(b));
        Assert.False(M.SegmentsEqual(a, b));

        // The line joins a (3 points) and b (2 points) into 5 frequencies: 1e9, 1.5e9, 2e9, 3e9,
        // 4e9. So index 3 is 3e9 and the range runs from 1e9 to 4e9.
        NativeLine* l = M.AllocLineFromSegment((NativeLine*)&line, a);
        M.AddLineSegment(l, b);
        Assert.Equal(2, M.GetLineSegmentCount(l));
        Assert.Equal(5, M.GetLineFrequencyCount(l));
        Assert.Equal(3e9, M.GetLineValue(l, 3));
        M.GetLineRange(l, &start, &end);
        Assert.Equal((1e9, 4e9), (start, end));
        Assert.True(M.LineIsValid(l));

        // A freshly allocated line is not valid until something is assigned to it.
        NativeLine* c = M.AllocLine((NativeLine*)&copy);
        Assert.False(M.LineIsValid(c));
        M.AssignLine(c, l);
        Assert.True(M.LinesEqual(c, l));
        // The copy is a clone: changing it leaves the source as it was.
        M.RemoveLineSegment(c, 0);
        Assert.Equal(1, M.GetLineSegmentCount(c));
        Assert.Equal(2, M.GetLineSegmentCount(l));
        // The copy now holds only a, while l holds a and b, so the two differ.
        M.SetLineSegment(c, 0, a);
        Assert.Equal(1e9, M.GetLineValue(c, 0));
        Assert.False(M.LinesEqual(c, l));

        Free(&first);
        Free(&second);
        Free(&line);
        Free(&copy);
        // Freeing writes 0 back into the slot.
        Assert.Equal(0, first);
    }

    [Fact]
    public unsafe void ANullSourceTargetClearsTheCopyInsteadOfBeingCloned()
    {
        // A GCHandle on null gives a source whose target is null; assigning it clears the
        // destination's target rather than cloning.
        int source = (int)(nint)GCHandle.Alloc(null);
        int segment = 0, line = 0;
        Segment(&segment, 1, 2, 2);
        M.AssignSegment((NativeSegment*)&segment, (NativeSegment*)&source);
        Assert.Null(GCHandle.FromIntPtr((nint)segment).Target);
        Line(&line, new[] { 1.0, 2, 2 });
        M.AssignLine((NativeLine*)&line, (NativeLine*)&source);
        Assert.Null(GCHandle.FromIntPtr((nint)line).Target);
        Free(&source);
        Free(&segment);
        Free(&line);
    }

    [Fact]
    public unsafe void EvaluateMatchesWithinTheToleranceAndSetsTheReversedFlag()
    {
        int up = 0, down = 0, near = 0;
        // falling covers the same span from 4 down to 1, so matching it sets the reversed flag.
        // close spans 1.05 to 4.05, each of its four points 0.05 from rising's, within 0.1 but not
        // 0.01.
        NativeLine* rising = Line(&up, new[] { 1.0, 2, 2 }, new[] { 3.0, 4, 2 });
        NativeLine* falling = Line(&down, new[] { 4.0, 3, 2 }, new[] { 2.0, 1, 2 });
        NativeLine* close = Line(&near, new[] { 1.05, 4.05, 4 });

        bool reversed = true;
        Assert.True(M.EvaluateLine(rising, close, 0.1, &reversed));
        Assert.False(reversed);
        Assert.True(M.EvaluateLine(rising, falling, 0.1, &reversed));
        Assert.True(reversed);
        // No match: the flag is written as false, not left from the last call.
        Assert.False(M.EvaluateLine(rising, close, 0.01, &reversed));
        Assert.False(reversed);

        Free(&up);
        Free(&down);
        Free(&near);
    }

    [Fact]
    public unsafe void ContainmentAllowsTheToleranceOnEachSide()
    {
        int outer = 0, inner = 0, line = 0, part = 0;
        NativeSegment* o = Segment(&outer, 10, 20, 11);
        NativeSegment* i = Segment(&inner, 9.5, 20.5, 3);
        // The inner segment reaches 0.5 past each end of the outer, so a tolerance of 0.5 holds
        // and 0.4 does not.
        Assert.True(M.SegmentContains(o, i, 0.5));
        Assert.False(M.SegmentContains(o, i, 0.4));

        NativeLine* l = Line(&line, new[] { 10.0, 20, 11 }, new[] { 30.0, 40, 11 });
        NativeLine* p = Line(&part, new[] { 12.0, 15, 4 }, new[] { 39.0, 40.5, 2 });
        // The first part lies inside 10 to 20; the second reaches 40.5, 0.5 past the line's end at
        // 40, so 0.5 passes and 0.1 fails.
        Assert.True(M.LineContains(l, p, 0.5));
        Assert.False(M.LineContains(l, p, 0.1));

        Free(&outer);
        Free(&inner);
        Free(&line);
        Free(&part);
    }
}
