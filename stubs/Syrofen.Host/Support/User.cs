// Stand-in host: messages to the user, trace output and the host's settings folder.
using System;
using System.IO;

namespace Syrofen.Support.User
{
    public interface IMessageHandler
    {
        void ShowWarning(string aMessage);
    }
}

namespace Syrofen.Support.Environment
{
    /// <summary>
    /// Where the host keeps its settings: ~/.config/PipeBreakHost (the user's application data).
    /// </summary>
    public static class HostEnvironment
    {
        public static string LocalUserSettingsDirectory
        {
            get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "PipeBreakHost"); }
        }
    }
}

namespace Syrofen.Support.Library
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
