/*
 * Declares LGThread, an LGObjectUpdate subclass with no members of its own.
 */
namespace SELSALIO.Common.Threads
{
    public class LGThread : LGObjectUpdate
    {
    }
}
