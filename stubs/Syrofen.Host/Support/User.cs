// Stand-in host: messages to the user and trace output.
using System;

namespace Syrofen.Support.User
{
    public interface IMessageHandler
    {
        void ShowWarning(string aMessage);
    }
}

namespace Syrofen.Support.Environment
{
    public enum HmTraceLevel
    {
        Error,
        Warning,
        Info
    }

    public static class TraceLibrary
    {
        public static void WriteLine(HmTraceLevel aLevel, object aSender, string aMethod, Exception aException)
        {
            System.Diagnostics.Trace.WriteLine(aLevel + " " + aSender + "." + aMethod + ": " + aException);
        }
    }
}
