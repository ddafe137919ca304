/*
 * Base for requests: subclasses write a command code into a StringBuilder and send themselves via
 * execute, while arguments collect in a string map.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelroTor
{
    public abstract class Command
    {
        public Dictionary<string, string> mArgList = new Dictionary<string, string>();

        public void setArgument(string index, string data)
        {
            // A duplicate key makes Add throw, and the catch overwrites it, so the last value
            // wins.
            try
            {
                mArgList.Add(index, data);
            }
            catch (Exception)
            {
                mArgList[index] = data;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an index never set.
        /// </summary>
        public string getArgumentForIndex(string index)
        {
            return mArgList[index];
        }

        abstract public int getCommandBuffer(ref StringBuilder buffer);
        abstract public CommandResponse execute();
    }
}
