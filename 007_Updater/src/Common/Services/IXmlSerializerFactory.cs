/*
 * Creates an IXmlSerializer for the given runtime Type.
 */
using System;

namespace Updater.Common.Services
{
    public interface IXmlSerializerFactory
    {
        IXmlSerializer New(Type type);
    }
}
