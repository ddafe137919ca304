/*
 * Base for IPC commands: each subclass supplies a code and an ExecuteCommandAsync body, and
 * callers run it through ExecuteAsync, which returns a SuccessResult or a logged ErrorResult.
 */
using System;
using System.Threading.Tasks;
using Valtedor.Results;
using Valtedor.Utils;

namespace Valtedor.Service.Command
{
    abstract class Command<TParams, TResult> {
        protected abstract int CommandCode { get; }
        protected abstract Task<TResult> ExecuteCommandAsync();

        public TParams Parameters { get; }

        protected Command(TParams parameters)
        {
            Parameters = parameters;
        }

        public async Task<Result<TResult>> ExecuteAsync()
        {
            // Any exception from the subclass body, including a failed IPC call, becomes an
            // ErrorResult instead of reaching the caller.
            try
            {
                TResult result = await ExecuteCommandAsync();

                return new SuccessResult<TResult>(result);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message, e);

                return new ErrorResult<TResult>(e);
            }
        }
    }

    /// <summary>
    /// Pairs an integer code with the exception message.
    /// </summary>
    public class CommandFailedException : Exception {
        public int Code {get;}
        public CommandFailedException(int code, string message) : base(message) {
            Code = code;
        }
    }
}
