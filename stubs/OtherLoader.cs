// Stand-in for the OtherLoader mod loader, not the loader: src/ imports its namespace and uses
// nothing from it.
namespace OtherLoader
{
    public static class Loader
    {
    }
}
