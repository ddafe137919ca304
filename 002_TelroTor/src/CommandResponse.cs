/*
 * Holds a service reply as a status plus string arguments keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelroTor
{
    public class CommandResponse
    {        
        /// <summary>
        /// Stays COMMAND_FAILED until setStatus is called, so an unfilled response reads as a
        /// failure.
        /// </summary>
        public ResponseStatus responseStatus = ResponseStatus.COMMAND_FAILED;

        public int getStatus()
        {
            return (Int32)responseStatus;
        }

        public int getArgumentCount()
        {
            return mArgList.Count;
        }

        /// <summary>
        /// Uses the dictionary indexer, so a name that was never set throws KeyNotFoundException
        /// rather than returning null.
        /// </summary>
        public string getArgumentForIndex(string index)
        {
            return mArgList[index];
        }

        public Dictionary<string, string> mArgList = new Dictionary<string, string>();        

        public CommandResponse() { }

        public void setStatus(int status)
        {
            responseStatus = (ResponseStatus)status;
        }

        public void setArgument(string index, string arg)
        {
            // Setting the same name twice replaces the earlier value.
            mArgList[index] = arg;
        }
    }
}
