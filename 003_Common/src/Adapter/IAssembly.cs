/*
 * Interfaces over assembly metadata: IAssembly gives one assembly's location and name, while the
 * factory gives the executing assembly's version and location.
 */
using System;
using System.Reflection;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IAssembly
    {
        string Location { get; }

        AssemblyName GetName();
    }

    public interface IAssemblyFactory
    {
        Version GetExecutingAssemblyVersion();

        string GetExecutingAssemblyLocation();
    }
}
