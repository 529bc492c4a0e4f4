/*
 * Lists chart types; each member's StringValue text is what StringEnumerator.GetStringValue
 * returns for it, and a member left without that attribute would make that call throw.
 */
namespace MSReportingTest
{
    /// <summary>
    /// Chart types, each with its RDL 2005 name.
    /// </summary>
    public enum ChartType
    {
        [StringValue("Area")]
        Area,
        [StringValue("Bar")]
        Bar,
        [StringValue("Column")]
        Column,
        [StringValue("Line")]
        Line,
        [StringValue("Pie")]
        Pie,
        [StringValue("Scatter")]
        Scatter,
        [StringValue("Bubble")]
        Bubble,
        [StringValue("Doughnut")]
        Doughnut,
        [StringValue("Stock")]
        Stock
    }
}
