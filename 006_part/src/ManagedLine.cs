using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A frequency line: its points are segments, kept in order; its frequencies are those of its
/// segments, one after the other.
/// </summary>
internal class ManagedLine : ICloneable
{
    private readonly List<ManagedSegment> points = new List<ManagedSegment>();

    public ManagedLine()
    {
    }

    public ManagedLine(ManagedSegment segment)
    {
        points.Add(segment);
    }

    public object Clone()
    {
        ManagedLine copy = new ManagedLine();
        copy.points.AddRange(points);
        return copy;
    }

    /// <summary>
    /// The number of points (segments).
    /// </summary>
    public int GetCount()
    {
        return points.Count;
    }

    /// <summary>
    /// The number of frequencies over all points.
    /// </summary>
    public int GetFrequencyCount()
    {
        return points.Sum(p => p.GetPointCount());
    }

    public void Add(ManagedSegment segment)
    {
        points.Add(segment);
    }

    /// <summary>
    /// Takes point nPt out of the line.
    /// </summary>
    public void RemoveAt(int nPt)
    {
        points.RemoveAt(nPt);
    }

    /// <summary>
    /// Puts segment in the place of point nPt.
    /// </summary>
    public void SetAt(int nPt, ManagedSegment segment)
    {
        points[nPt] = segment;
    }

    /// <summary>
    /// From the first point's start to the last point's end; an empty line throws.
    /// </summary>
    public void GetRange(ref double dStart, ref double dEnd)
    {
        dStart = points[0].GetStart();
        dEnd = points[points.Count - 1].GetEnd();
    }

    /// <summary>
    /// True when other has as many frequencies as this line and each lies within dTol of this
    /// line's, in the same order (bReversed false) or in the opposite one (bReversed true).
    /// bReversed is left alone when they do not match.
    /// </summary>
    public bool Evaluate(ManagedLine other, double dTol, ref bool bReversed)
    {
        double[] mine = Frequencies().ToArray();
        double[] theirs = other.Frequencies().ToArray();
        if (mine.Length != theirs.Length)
        {
            return false;
        }
        if (Matches(mine, theirs, dTol, false))
        {
            bReversed = false;
            return true;
        }
        if (Matches(mine, theirs, dTol, true))
        {
            bReversed = true;
            return true;
        }
        return false;
    }

    public bool IsEqual(ManagedLine other)
    {
        return points.Count == other.points.Count && points.Zip(other.points, (a, b) => a.IsEqual(b)).All(same => same);
    }

    /// <summary>
    /// True when each point of other lies within a point of this line, widened by dTol.
    /// </summary>
    public bool Contains(ManagedLine other, double dTol)
    {
        return other.points.All(o => points.Any(p => p.Contains(o, dTol)));
    }

    /// <summary>
    /// The frequency numbered nFreqNo, counting over the points in order.
    /// </summary>
    public double GetValue(int nFreqNo)
    {
        foreach (ManagedSegment point in points)
        {
            if (nFreqNo < point.GetPointCount())
            {
                return point.GetValue(nFreqNo);
            }
            nFreqNo -= point.GetPointCount();
        }
        throw new ArgumentOutOfRangeException(nameof(nFreqNo));
    }

    /// <summary>
    /// A line is valid when it has points and each has at least one frequency.
    /// </summary>
    public bool IsValid()
    {
        return points.Count > 0 && points.All(p => p.GetPointCount() > 0);
    }

    private IEnumerable<double> Frequencies()
    {
        return points.SelectMany(p => Enumerable.Range(0, p.GetPointCount()).Select(p.GetValue));
    }

    private static bool Matches(double[] mine, double[] theirs, double dTol, bool reversed)
    {
        for (int i = 0; i < mine.Length; i++)
        {
            if (Math.Abs(mine[i] - theirs[reversed ? theirs.Length - 1 - i : i]) > dTol)
            {
                return false;
            }
        }
        return true;
    }
}
