/*
 * Holds a reply's status and named string arguments; status starts as COMMAND_FAILED, so a
 * response nobody updates reports failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Pipes;

namespace TelroTor
{
    public class CommandResponse
    {
        public ResponseStatus responseStatus = ResponseStatus.COMMAND_FAILED;
        public Dictionary<string, string> mArgList = new Dictionary<string, string>();

        public int getStatus()
        {
            return (int)responseStatus;
        }

        public int getArgumentCount()
        {
            return mArgList.Count();
        }

        public string getArgumentForIndex(string index)
        {
            return mArgList[index];
        }

        public void setStatus(int status)
        {

            // The int is cast straight to ResponseStatus with no range check.
            responseStatus = (ResponseStatus)status;
        }

        public void setArgument(string index, string arg)
        {
            // Indexer assignment adds or overwrites, so duplicate keys keep the last value.
            mArgList[index] = arg;
        }

    }
}
