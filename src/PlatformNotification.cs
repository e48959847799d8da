using System;

/// <summary>
/// One inbox message from the platform server, filled in by AltitudePlatformMgr.ApiGetNotifications.
/// </summary>
public class PlatformNotification
{
    public enum Type { Announcement, CurrencyReward, ItemReward }

    public int id;
    public Type type;
    public string title;
    public string message;
    public string timestamp;
    public DateTime expiry;
    public DateTime serverTime;
    public string attachmentCode;
    public int attachmentAmount;
    public DateTime retrievalTime;

    /// <summary>
    /// Maps the server's type string, case and underscores ignored ("currency_reward" gives
    /// CurrencyReward); anything unknown is an Announcement.
    /// </summary>
    public static Type GetNotificationType(string type)
    {
        string key = (type ?? "").Replace("_", "").ToLowerInvariant();
        foreach (Type value in Enum.GetValues(typeof(Type)))
        {
            if (value.ToString().ToLowerInvariant() == key)
                return value;
        }
        return Type.Announcement;
    }

    /// <summary>
    /// Time left before expiry, measured on the server's clock: server time at retrieval plus the
    /// local time passed since.
    /// </summary>
    public TimeSpan RemainingTime
    {
        get { return expiry - (serverTime + (DateTime.Now - retrievalTime)); }
    }
}
