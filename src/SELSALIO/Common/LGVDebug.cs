/*
 * Appends each logged text as a new line to the shared LGApplication.m_log string.
 */
namespace SELSALIO.Common
{
    public static class LGVDebug
    {
        public static void Log(string text)
        {
            LGApplication.m_log += "\n" + text;
        }
    }
}
