internal static class MathUtil
{
    /// <summary>
    /// Whole percent of part in total, 0 when total is not above zero.
    /// </summary>
    internal static int PercentOf(int part, int total)
    {
        return total > 0 ? (int)(part * 100L / total) : 0;
    }
}
