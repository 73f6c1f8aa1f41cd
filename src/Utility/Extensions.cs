/*
 * Two small helpers: IsEmpty treats null and "" alike, and ToDecimal wraps Convert.ToDecimal.
 */
namespace RALVAVEX.Utility
{
    public static class Extensions
    {
        /// <summary>
        /// null 或空字符串
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static decimal ToDecimal(this double value)
        {
            // Throws OverflowException outside decimal's range.
            return Convert.ToDecimal(value);
        }
    }
}
