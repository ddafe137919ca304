/*
 * Base for commands that keep string arguments by key, write themselves into a StringBuilder
 * buffer and run to produce a CommandResponse; subclasses supply both of those.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelroTor;

namespace DalmeNex
{
    public abstract class Command
    {
        public Dictionary<string, string> mArgList = new Dictionary<string, string>();

        /// <summary>
        /// Adding an existing key throws, and the catch then overwrites the value, so a repeated
        /// index keeps the last value set.
        /// </summary>
        public void setArgument(string index, string data)
        {
            try
            {
                mArgList.Add(index, data);
            }
            
            catch(Exception ex)
            {
                mArgList[index] = data;
            }
            
        }

        /// <summary>
        /// Throws KeyNotFoundException when index was never set.
        /// </summary>
        public string getArgumentForIndex(string index)
        {
            return mArgList[index];
        }

        public abstract int getCommandBuffer(ref StringBuilder buffer);

        public abstract CommandResponse execute();
    }
}
