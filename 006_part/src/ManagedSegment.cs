using System;
using System.Linq;

/// <summary>
/// A frequency segment: nLvl points spread evenly from dFreq to dEKt, or the points of a list,
/// of one segment type. A segment does not change once made.
/// </summary>
internal class ManagedSegment : ICloneable
{
    private readonly double start;

    private readonly double end;

    private readonly int pointCount;

    private readonly NativeSegment.EMSegmentType type;

    private readonly double[] values;

    public ManagedSegment(double dFreq, double dEKt, int nLvl)
        : this(dFreq, dEKt, nLvl, default(NativeSegment.EMSegmentType))
    {
    }

    /// <summary>
    /// One point gives dFreq alone; for 3 points from 1 to 2 the values are 1, 1.5 and 2.
    /// </summary>
    public ManagedSegment(double dFreq, double dEKt, int nLvl, NativeSegment.EMSegmentType emType)
    {
        start = dFreq;
        end = dEKt;
        type = emType;
        values = new double[Math.Max(nLvl, 0)];
        pointCount = values.Length;
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = nLvl == 1 ? dFreq : dFreq + (dEKt - dFreq) * i / (nLvl - 1);
        }
    }

    /// <summary>
    /// A list segment: its points as given, from the first to the last.
    /// </summary>
    public ManagedSegment(double[] points)
    {
        values = (double[])points.Clone();
        pointCount = values.Length;
        if (pointCount > 0)
        {
            start = values[0];
            end = values[pointCount - 1];
        }
    }

    public object Clone()
    {
        return MemberwiseClone();
    }

    public NativeSegment.EMSegmentType GetSegmentType()
    {
        return type;
    }

    public int GetPointCount()
    {
        return pointCount;
    }

    public double GetStart()
    {
        return start;
    }

    public double GetEnd()
    {
        return end;
    }

    public void GetRange(ref double dStart, ref double dEnd)
    {
        dStart = start;
        dEnd = end;
    }

    public double GetValue(int nIdx)
    {
        return values[nIdx];
    }

    public bool IsEqual(ManagedSegment other)
    {
        return type == other.type && start == other.start && end == other.end && values.SequenceEqual(other.values);
    }

    /// <summary>
    /// True when other's range lies within this one's, widened by dTol on each side; either
    /// segment may run downwards.
    /// </summary>
    public bool Contains(ManagedSegment other, double dTol)
    {
        return Math.Min(other.start, other.end) >= Math.Min(start, end) - dTol
            && Math.Max(other.start, other.end) <= Math.Max(start, end) + dTol;
    }
}
