// Stand-in for the licence server that checks registration keys, which cannot be had here: it
// refuses every key.
namespace Licensing
{
    public static class LicenseServer
    {
        public static bool IsKeyValid(string name, string company, string email, string key)
        {
            return false;
        }
    }
}
