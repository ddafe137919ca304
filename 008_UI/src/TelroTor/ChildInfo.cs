/*
 * Holds one child's profile as five string fields, each read and written through a matching get
 * and set method pair instead of properties.
 */
using System.Windows;

namespace TelroTor
{
    public class ChildInfo
    {
        /// <summary>
        /// Every field starts null and stays null until its setter runs. Setters store the given
        /// value as is, so age and filter level are kept as text, not numbers.
        /// </summary>
        private string uuid;
        private string name;
        private string filterlevel;
        private string thumbnail;
        private string age;

        public string getUUID()
        {
            return uuid;
        }

        public string getName()
        {
            return name;
        }

        public string getFilterLevel()
        {
            return filterlevel;
        }

        public string getThumbnail()
        {
            return thumbnail;
        }

        public string getAge()
        {
            return age;
        }

        public void setUUID(string value)
        {
            uuid = value;
        }

        public void setName(string value)
        {
            name = value;
        }

        public void setFilterLevel(string value)
        {
            filterlevel = value;
        }

        public void setThumbnail(string value)
        {
            thumbnail = value;
        }

        public void setAge(string value)
        {
            age = value;
        }
    }
}
