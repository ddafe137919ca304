/*
 * Abstract base for requests to the service. Each subclass writes its request text into a
 * StringBuilder and sends itself from execute. Named string arguments live in a shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelroTor
{
    public abstract class Command
    {
        public Dictionary<string,string> mArgList = new Dictionary<string,string>();        
        public void setArgument(string index,string data)
        {
            try
            {                
                // Add throws on a duplicate key, and the catch turns that into an overwrite, so
                // the last value set for a key wins.
                mArgList.Add(index, data);                
            }
            catch(Exception ex)
            {
                mArgList[index] = data;                
            }

        }
        public abstract int getCommandBuffer(ref StringBuilder buffer);
        public abstract CommandResponse execute();
        public string getArgumentForIndex(string index)
        {
           // Throws KeyNotFoundException when the argument was never set.
           return mArgList[index];
        }
        
    }
}
