/*
 * Thrown by a controller to answer a request with a status code and message instead of a result.
 */
using System;

namespace Unity.Licensing.Ipc
{
    public class ApiException : Exception
    {
        public ApiException(int statusCode, string message) : base(message)
        {
            Code = statusCode;
        }

        public int Code { get; }
    }
}
