/*
 * Writes Redis-related errors to the static Serilog logger, tagged with this class as source
 * context plus error-type and error-code properties, and appends the exception's message to the
 * text.
 */
using Serilog;

namespace RALVAVEX.Cache
{
    /// <summary>
    /// 日志
    /// </summary>
    public class RALVAVEXRedisExceptionLog
    {
        /// <summary>
        /// 日志
        /// </summary>
        public static void LogError(Exception ex, string message)
        {
            // ex may be null, since ArgumentCheck passes null. ex?.Message then concatenates as an
            // empty string instead of throwing.
            Log.ForContext<RALVAVEXRedisExceptionLog>()
                .ForContext("ralvavexErrorType", "RALVAVEX.Infrastructure", true)
                .ForContext("ralvavexErrorCode", "redis", true)
                .Error(ex, "RALVAVEX.Infrastructure redis " + message + ",ExceptionError:" + ex?.Message);
        }
    }
}
