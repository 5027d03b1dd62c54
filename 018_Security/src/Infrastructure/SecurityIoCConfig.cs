/*
 * Registers the Sodium and Convert adapters, Crypto and SecurityCommandParameters with Autofac, so
 * that Crypto's constructor dependencies resolve.
 */
using Security.Adapter;
using Autofac;
using App.Core.HubCommunication.Security;

namespace Security.Infrastructure;

public static class SecurityIoCConfig
{
	public static void AddSecurityRegistrations(ContainerBuilder builder)
	{
		builder.RegisterType<PublicKeyBoxAdapter>().As<IPublicKeyBox>();
		builder.RegisterType<ConvertAdapter>().As<IConvert>();
		builder.RegisterType<ScalarMultAdapter>().As<IScalarMult>();
		builder.RegisterType<SecretBoxAdapter>().As<ISecretBox>();
		// SingleInstance keeps a single Crypto, so the session key set at startup is seen by every
		// consumer of ICrypto.
		builder.RegisterType<Crypto>().As<ICrypto>().SingleInstance();
		builder.RegisterType<SecurityCommandParameters>().As<ISecurityCommandParameters>();
	}
}
