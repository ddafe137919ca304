/*
 * Exception that carries a numeric code and the raw error response body alongside the message.
 */
using System;

namespace Valtedor.Service
{
using System.Net.Http;

    class ApiException : Exception
    {
        public int Code { get; set; }
        public string Response { get; set; }

        public ApiException(int code, string message, string errorResponse) : base(message)
        {
            this.Code = code;
            this.Response = errorResponse;
        }
    }
}
