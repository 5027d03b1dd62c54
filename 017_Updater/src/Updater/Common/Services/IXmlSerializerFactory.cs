/*
 * Declares a factory that creates an XML serializer for a given runtime type.
 */
using System;

namespace Updater.Common.Services
{
  public interface IXmlSerializerFactory
  {
    IXmlSerializer New(Type type);
  }
}
