// Stand-in host: the user notifications an engine reports and the exceptions that carry them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrofen.Calculations.Support
{
    public enum UserNotificationLevel
    {
        Warning,
        Error
    }

    /// <summary>
    /// One message to the user about an element (0 for none).
    /// </summary>
    public class UserNotification
    {
        public UserNotification(UserNotificationLevel aLevel, int aElementId, string aMessage)
        {
            Level = aLevel;
            ElementId = aElementId;
            Message = aMessage;
        }

        public UserNotificationLevel Level { get; private set; }
        public int ElementId { get; private set; }
        public string Message { get; private set; }

        public override string ToString()
        {
            return Level + ": " + Message;
        }
    }

    /// <summary>
    /// An engine run that stopped or finished with messages; the message is the notifications'
    /// messages, one a line.
    /// </summary>
    public abstract class EngineNotificationsException : Exception
    {
        protected EngineNotificationsException(IEnumerable<UserNotification> aUserNotifications)
            : this(aUserNotifications.ToList())
        {
        }

        private EngineNotificationsException(List<UserNotification> aUserNotifications)
            : base(string.Join(Environment.NewLine, aUserNotifications.Select(n => n.Message)))
        {
            UserNotifications = aUserNotifications.AsReadOnly();
        }

        public IList<UserNotification> UserNotifications { get; private set; }
    }

    /// <summary>
    /// The engine could not run: at least one notification is an error.
    /// </summary>
    public class EngineFatalErrorException : EngineNotificationsException
    {
        public EngineFatalErrorException(IEnumerable<UserNotification> aUserNotifications) : base(aUserNotifications)
        {
        }
    }

    /// <summary>
    /// The engine ran, or can run, but has warnings for the user.
    /// </summary>
    public class EngineWarningsException : EngineNotificationsException
    {
        public EngineWarningsException(IEnumerable<UserNotification> aUserNotifications) : base(aUserNotifications)
        {
        }
    }
}
