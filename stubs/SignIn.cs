// Stand-in for the engine's social sign-in: the signed-in player's id is whatever the host sets.
namespace UnityEngine
{
    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();
    }

    public class LocalUser
    {
        public string id { get; set; }
    }
}
