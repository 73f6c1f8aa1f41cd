/*
 * Message-only exception the tests expect for refused keys and malformed options.
 */
namespace RALVAVEX.Utility
{
    /// <summary>
    /// RALVAVEX 业务异常
    /// </summary>
    public class RALVAVEXException : Exception
    {
        public RALVAVEXException(string message) : base(message)
        {
        }
    }
}
