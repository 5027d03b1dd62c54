using System;
using AutoMapper;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.ICal.Model;

namespace App.Core.BackupAndRestore;

public interface ICommonCalendarsToICalCalendarsMapperConfig
{
    void Configure(IMapperConfigurationExpression cfg);
}
