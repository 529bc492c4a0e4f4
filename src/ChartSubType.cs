/*
 * Lists chart subtypes; StringEnumerator.GetStringValue returns each member's StringValue text by
 * reflection, taking the first attribute found, so a member added without the attribute would make
 * that lookup throw on an empty array.
 */
namespace MSReportingTest
{
    /// <summary>
    /// Chart subtypes, each with its RDL 2005 name.
    /// </summary>
    public enum ChartSubType
    {
        [StringValue("Plain")]
        Plain,
        [StringValue("Stacked")]
        Stacked,
        [StringValue("PercentStacked")]
        PercentStacked,
        [StringValue("Smooth")]
        Smooth,
        [StringValue("Exploded")]
        Exploded,
        [StringValue("Line")]
        Line,
        [StringValue("SmoothLine")]
        SmoothLine,
        [StringValue("HighLowClose")]
        HighLowClose,
        [StringValue("OpenHighLowClose")]
        OpenHighLowClose,
        [StringValue("Candlestick")]
        Candlestick
    }
}
