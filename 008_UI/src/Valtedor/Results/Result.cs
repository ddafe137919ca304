using System;

namespace Valtedor.Results
{
    /// <summary>
    /// The outcome of a call or a dialog. A plain Result is a failure (a dialog closed without
    /// agreeing); SuccessResult is a success.
    /// </summary>
    public class Result
    {
        public bool Success { get; protected set; }

        public bool Failure => !Success;
    }

    public class Result<T> : Result
    {
        public T Data { get; protected set; }
    }

    public class SuccessResult : Result
    {
        public SuccessResult()
        {
            Success = true;
        }
    }

    public class SuccessResult<T> : Result<T>
    {
        public SuccessResult(T data)
        {
            Success = true;
            Data = data;
        }
    }

    /// <summary>
    /// A failed call: the exception and its message, which is shown to the user.
    /// </summary>
    public class ErrorResult<T> : Result<T>, IErrorResult
    {
        public string Message { get; }

        public Exception Exception { get; }

        public ErrorResult(Exception exception)
        {
            Exception = exception;
            Message = exception.Message;
        }
    }
}
