/*
 * Builds a serializer wrapper bound to one type, so it reads and writes only that type.
 */
using System;
using System.Xml.Serialization;

namespace Updater.Common.Services
{
  public class XmlSerializerFactory : IXmlSerializerFactory
  {
    public IXmlSerializer New(Type type)
    {
      return new XmlSerializerAdapter(new XmlSerializer(type));
    }
  }
}
