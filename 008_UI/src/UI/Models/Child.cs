/*
 * Immutable child profile with an identifier, a display name and a thumbnail, all set once by the
 * constructor.
 */
namespace UI.Models
{
    public class Child
    {
        public string UUID { get; }

        public string Name { get; }

        public string Thumbnail { get; }

        public Child(string uuid, string name, string thumbnail)
        {
            UUID = uuid;
            Name = name;
            Thumbnail = thumbnail;
        }
    }
}
