/*
 * Plain holder for one child entry: each of the five string fields is read and written only
 * through its own get/set pair, with no checks, so any value, null included, is stored as given.
 */
namespace TelroTor
{
    public class ChildInfo
    {
        private string uuid;
        private string name;
        /// <summary>
        /// The filter page sets this to a label (Monitor, Strict, Moderate, Mature or Custom)
        /// derived from a numeric code, not to the code itself.
        /// </summary>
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
            this.uuid = value;
        }
        public void setName(string value)
        {
            this.name = value;
        }
        public void setFilterLevel(string value)
        {
            this.filterlevel = value;  
        }
        public void setThumbnail(string value)
        {
            this.thumbnail = value;
        }
        public void setAge(string value)
        {
            this.age = value;
        }
    }
}
