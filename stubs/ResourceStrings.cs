// Stand-in for the library's hidden string table, which is not part of these sources.
// GetString gives "S" followed by the id (GetString(1436) is "S1436"): the same token for the
// same id, and no table of ids.
namespace ResourceStrings
{
    public static class ResourceStrings
    {
        public static string GetString(int id)
        {
            return "S" + id;
        }
    }
}
