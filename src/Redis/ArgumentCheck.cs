/*
 * Guard helpers for arguments. Each check first logs through RALVAVEXRedisExceptionLog, with a
 * null exception and the argument name as the message, then throws. Empty or whitespace strings
 * also raise ArgumentNullException, and a TimeSpan of zero or less raises
 * ArgumentOutOfRangeException.
 */
namespace RALVAVEX.Cache.Redis
{
    public static class ArgumentCheck
    {
        public static void NotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                RALVAVEXRedisExceptionLog.LogError(null, argumentName);
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void NotNullOrWhiteSpace(string argument, string argumentName)
        {
            // Catches null, "" and whitespace-only strings alike, and reports all three as a null
            // argument.
            if (string.IsNullOrWhiteSpace(argument))
            {
                RALVAVEXRedisExceptionLog.LogError(null, argumentName);
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void NotNegativeOrZero(TimeSpan argument, string argumentName)
        {
            // Zero is rejected along with negative spans, so the smallest accepted value is one
            // tick.
            if (argument <= TimeSpan.Zero)
            {
                RALVAVEXRedisExceptionLog.LogError(null, argumentName);
                throw new ArgumentOutOfRangeException(argumentName);
            }
        }
    }
}
