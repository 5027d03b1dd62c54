/*
 * Adds the contact mapping rules to an AutoMapper configuration expression.
 */
using AutoMapper;

namespace App.Core.BackupAndRestore;

public interface ICommonContactsToVCardContactsMapperConfig
{
    void Configure(IMapperConfigurationExpression cfg);
}
