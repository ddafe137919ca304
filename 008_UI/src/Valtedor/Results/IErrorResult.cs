/*
 * Describes a failure by a message and an Exception.
 */
using System;

namespace Valtedor.Results
{
    interface IErrorResult
    {
        string Message { get; }

        Exception Exception { get; }
    }
}
