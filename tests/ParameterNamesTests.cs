/*
 * Tests Module1's two segment-name converters. NormalizeSegmentName turns one written form into
 * another. ParseSegmentName returns an underscore form and fills the ref arrays with the numbers
 * and letters it found.
 */
using Xunit;

public class ParameterNamesTests
{
    [Fact]
    public void NamesGoToTheirCanonicalForms()
    {
        int[] physical = null;
        string[] logical = null;
        // Both inputs use an underscore, yet S1_2 collapses to S12 while A1B2_1 turns into the
        // slash-and-comma form.
        Assert.Equal("S12", Module1.NormalizeSegmentName("S1_2"));
        Assert.Equal("a1/b2,1", Module1.NormalizeSegmentName("A1B2_1"));
        // The a port equals the trailing port here, so the result is an S name built from b's port
        // and the trailing one; compare b2/a1,2 below.
        Assert.Equal("S2_1", Module1.ParseSegmentName("b2/a1,1", ref physical, ref logical));
        Assert.Equal(new[] { 2, 1 }, physical);
        Assert.Equal(new[] { "S" }, logical);
    }

    [Fact]
    public void SForms()
    {
        int[] physical = null;
        string[] logical = null;
        // Unlike S1_2, these two come back exactly as given.
        Assert.Equal("S10_2", Module1.NormalizeSegmentName("S10_2"));
        Assert.Equal("s12", Module1.NormalizeSegmentName("s12"));
        Assert.Equal("S1_2", Module1.ParseSegmentName("S12", ref physical, ref logical));
        Assert.Equal(new[] { 1, 2 }, physical);
        // A dot between the numbers parses the same way as an underscore.
        Assert.Equal("S10_2", Module1.ParseSegmentName("S10.2", ref physical, ref logical));
        Assert.Equal(new[] { 10, 2 }, physical);
        Assert.Equal(new[] { "S" }, logical);
    }

    [Fact]
    public void RatiosAndSingleReceivers()
    {
        int[] physical = null;
        string[] logical = null;
        Assert.Equal("A1B2_1", Module1.ParseSegmentName("a1/b2,1", ref physical, ref logical));
        // Both ports come first, then the trailing port, while logical keeps the letters in
        // written order.
        Assert.Equal(new[] { 1, 2, 1 }, physical);
        Assert.Equal(new[] { "A", "B" }, logical);
        // b over a whose a port is not the source port stays a ratio.
        Assert.Equal("B2A1_2", Module1.ParseSegmentName("b2/a1,2", ref physical, ref logical));
        Assert.Equal(new[] { "B", "A" }, logical);
        Assert.Equal("b3,1", Module1.NormalizeSegmentName("B3_1"));
        Assert.Equal("B3_1", Module1.ParseSegmentName("b3,1", ref physical, ref logical));
        Assert.Equal(new[] { 3, 1 }, physical);
        Assert.Equal(new[] { "B" }, logical);
    }

    [Fact]
    public void UnmatchedAndNull()
    {
        // The arrays are pre-filled so the test can see that unmatched input leaves them
        // untouched.
        int[] physical = { 7 };
        string[] logical = { "x" };
        Assert.Equal("R1", Module1.NormalizeSegmentName("R1"));
        Assert.Equal("R1", Module1.ParseSegmentName("R1", ref physical, ref logical));
        Assert.Equal(new[] { 7 }, physical);
        Assert.Equal(new[] { "x" }, logical);
        // Null input gives null from both methods.
        Assert.Null(Module1.NormalizeSegmentName(null));
        Assert.Null(Module1.ParseSegmentName(null, ref physical, ref logical));
    }
}
