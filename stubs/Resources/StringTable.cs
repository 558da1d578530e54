// Stand-in for the product's encoded string table. It decodes nothing and holds no text:
// every id reads as an empty string, so SQL and messages hidden behind it stay hidden.
namespace Resources
{
    public static class StringTable
    {
        public static string ReadString(int tnId) => string.Empty;
    }
}
