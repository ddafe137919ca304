/*
 * Immutable pairing of a user identifier and a name, both set by the constructor.
 */
namespace UI.Models
{
    public class User
    {
        public string Uuid { get; }
        public string Name { get; }

        public User(string uuid, string name)
        {
            Uuid = uuid;
            Name = name;
        }
    }
}
