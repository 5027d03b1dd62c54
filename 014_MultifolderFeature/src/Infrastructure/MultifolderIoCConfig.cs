/*
 * Registers the feature's services with an Autofac container builder, each concrete class exposed
 * only through its interface, so consumers resolve the interface and Autofac's default lifetime
 * gives a new instance per dependency. After its own registrations it hands the same builder to
 * the shared common configuration. All of this must run before the builder is built into a
 * container.
 */
using Autofac;
using Core.MultifolderInterfaces;
using MultifolderFeature.Common.Infrastructure;
using MultifolderFeature.Crypt;
using MultifolderFeature.FolderLocking;
using MultifolderFeature.Remote;
using MultifolderFeature.Validation;

namespace MultifolderFeature.Infrastructure;

public static class MultifolderIoCConfig
{
    public static void AddRegistrations(ContainerBuilder builder)
    {
        builder.RegisterType<MultifolderFeatureContext>().As<IMultifolderFeatureContext>();
        builder.RegisterType<MultifolderRemoteCreator>().As<IMultifolderRemoteCreator>();
        builder.RegisterType<MultifolderValidator>().As<IMultifolderValidator>();
        builder.RegisterType<MultifolderValidationRuleFactory>().As<IMultifolderValidationRuleFactory>();
        builder.RegisterType<MultifolderValidationRuleProvider>().As<IMultifolderValidationRuleProvider>();
        builder.RegisterType<MultifolderLocalStructure>().As<IMultifolderLocalStructure>();
        builder.RegisterType<ExistingMemberConflict>().As<IExistingMemberConflict>();
        builder.RegisterType<MultifolderRemotely>().As<IMultifolderRemotely>();
        builder.RegisterType<MultifolderLocally>().As<IMultifolderLocally>();
        builder.RegisterType<CryptExportPathQuery>().As<ICryptExportPathQuery>();
        builder.RegisterType<MultifolderCreate>().As<IMultifolderCreate>();

        // Common registrations go into the same builder, so they resolve alongside the feature's
        // own types.
        MultifolderCommonIoCConfig.AddAppRegistrations(builder);
    }
}
