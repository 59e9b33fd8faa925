/*
 * Declares an empty static class with no members.
 */
namespace SELSALIO.Common
{
    public static class LGUtils
    {
    }
}
