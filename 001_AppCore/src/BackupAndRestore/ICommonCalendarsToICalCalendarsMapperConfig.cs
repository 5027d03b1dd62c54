/*
 * Adds the calendar mapping rules to an AutoMapper configuration expression.
 */
using AutoMapper;

namespace App.Core.BackupAndRestore;

public interface ICommonCalendarsToICalCalendarsMapperConfig
{
    void Configure(IMapperConfigurationExpression cfg);
}
