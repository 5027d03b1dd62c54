/*
 * Collects a notification id, optional id suffixes and named body arguments. Build then flattens
 * them into a ShowNotificationData carrying a suffixed id string and a JSON body. The extension
 * class adds enum values as suffixes by their names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Common.Enumerations;
using Common.Extensions;
using Hub.Common.MessageData;

namespace App.Core.Notifications;

public class ShowNotificationDataBuilder
{
    private readonly NotificationId _notificationId;
    private readonly List<string> _notificationIdExtensions;
    private readonly Dictionary<string, object> _bodyArgs;

    private int? _bodyCount;
    
    public ShowNotificationDataBuilder(NotificationId notificationId)
    {
        _notificationId = notificationId;
        _notificationIdExtensions = [];
        _bodyArgs = new Dictionary<string, object>();
    }

    public ShowNotificationDataBuilder AddIdExtension(string extension)
    {
        _notificationIdExtensions.Add(extension);
        return this;
    }
    
    public ShowNotificationDataBuilder AddBodyArg(string name, string bodyArg)
    {
        // Dictionary.Add throws on a repeated name, so each body argument key can be added only
        // once per builder.
        _bodyArgs.Add(name, bodyArg);
        return this;
    }
    
    public ShowNotificationDataBuilder AddBodyArg(string name, int bodyArg, bool asCount = false)
    {
        _bodyArgs.Add(name, bodyArg);
        if (asCount)
        {
            // Only an int argument can set the count; if several calls pass asCount, the last one
            // wins.
            _bodyCount = bodyArg;
        }
        return this;
    }
    
    public ShowNotificationData Build()
    {
        var notificationId = _notificationId.ToString();
        if (!_notificationIdExtensions.IsNullOrEmpty())
        {
            // Suffixes are joined with underscores in call order. For example,
            // NotificationSyncIdleWithErrors with Unknown and Single gives
            // NotificationSyncIdleWithErrors_Unknown_Single.
            notificationId += "_" + string.Join("_", _notificationIdExtensions);
        }

        // Body args become a JSON object such as {"count":3}. BodyCount stays null unless asCount
        // was used.
        return new ShowNotificationData
        {
            NotificationId = notificationId,
            BodyArgs = JsonSerializer.Serialize(_bodyArgs),
            BodyCount = _bodyCount
        };
    }
}

public static class ShowNotificationDataBuilderErrorExtensions
{
    public static ShowNotificationDataBuilder AddIdExtension(this ShowNotificationDataBuilder self, OperationExecutionError type)
    {
        return self.AddIdExtension(type.ToString());
    }
    
    public static ShowNotificationDataBuilder AddIdExtension(this ShowNotificationDataBuilder self, SyncErrorNotificationMultiplicity multiplicity)
    {
        return self.AddIdExtension(multiplicity.ToString());
    }
}
