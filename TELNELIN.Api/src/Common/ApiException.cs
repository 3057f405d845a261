using System;

namespace TELNELIN.Common
{
    /// <summary>
    /// Raised by the API classes when a call can't be made; ErrorCode holds the HTTP-style status.
    /// </summary>
    public class ApiException : Exception
    {
        public int ErrorCode { get; set; }

        public ApiException(int errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }
    }
}
