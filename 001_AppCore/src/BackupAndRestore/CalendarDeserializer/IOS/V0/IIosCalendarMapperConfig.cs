/*
 * Contract for adding the iOS calendar mapping rules to an AutoMapper configuration expression.
 */
using AutoMapper;
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.CalendarDeserializer.IOS.V0
{
    [NoIocRegistrationRequired]
    public interface IIosCalendarMapperConfig
    {
        void Configure(IMapperConfigurationExpression cfg);
    }
}
