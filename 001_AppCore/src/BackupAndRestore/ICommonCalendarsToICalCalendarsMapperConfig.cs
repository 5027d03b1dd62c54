using System;
using AutoMapper;
using Calendars.Common;
using ICal.Model;

namespace App.Core.BackupAndRestore;

public interface ICommonCalendarsToICalCalendarsMapperConfig
{
    void Configure(IMapperConfigurationExpression cfg);
}
