/*
 * Registers ten crypt service implementations with an Autofac ContainerBuilder, each under its own
 * interface, so consumers depend only on the interfaces. The offset and name-result interfaces are
 * not registered here.
 */
using Autofac;

namespace Crypt.Infrastructure
{
    public static class CryptIoCConfig
    {
        /// <summary>
        /// Call this before builder.Build(), because registrations added after the container is
        /// built do not reach it. No lifetime is specified, so Autofac's default applies and each
        /// resolve creates a new instance.
        /// </summary>
        public static void AddCryptRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<ContainerNameGenerator>()
                .As<IContainerNameGenerator>();

            builder.RegisterType<ContainerKeyNameGenerator>()
                .As<IContainerKeyNameGenerator>();

            builder.RegisterType<ContentKeyGenerator>()
                .As<IContentKeyGenerator>();

            builder.RegisterType<ContainerKeyEncryptor>()
                .As<IContainerKeyEncryptor>();

            builder.RegisterType<UserKeyImporter>()
                .As<IUserKeyImporter>();

            builder.RegisterType<UserKeyExporter>()
                .As<IUserKeyExporter>();

            builder.RegisterType<UserKeyGenerator>()
                .As<IUserKeyGenerator>();

            builder.RegisterType<ContentNameEncryptor>()
                .As<IContentNameEncryptor>();

            builder.RegisterType<ContentKeyEncryptor>()
                .As<IContentKeyEncryptor>();

            builder.RegisterType<ContentEncryptor>()
                .As<IContentEncryptor>();
        }
    }
}
