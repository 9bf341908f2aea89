// Stand-in for Microsoft.TeamFoundation.Client (TFS client API): connections to the in-memory
// server of these stubs, and the context that Team Explorer hands to the package.
using System;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Microsoft.TeamFoundation.Client
{
    public abstract class TfsConnection : IServiceProvider
    {
        public abstract object GetService(Type serviceType);

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }
    }

    /// <summary>
    /// The server: its service is the per-user registry.
    /// </summary>
    public sealed class TfsConfigurationServer : TfsConnection
    {
        private readonly TeamFoundationRegistry registry = new TeamFoundationRegistry();

        public override object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(registry) ? registry : null;
        }
    }

    /// <summary>
    /// A collection of the server: its service is the collection's version control.
    /// </summary>
    public sealed class TfsTeamProjectCollection : TfsConnection
    {
        private readonly VersionControlServer versionControl = new VersionControlServer();

        public TfsTeamProjectCollection(TfsConfigurationServer configurationServer)
        {
            ConfigurationServer = configurationServer;
        }

        public TfsConfigurationServer ConfigurationServer { get; private set; }

        public override object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(versionControl) ? versionControl : null;
        }
    }

    public interface ITeamFoundationContext
    {
        TfsTeamProjectCollection TeamProjectCollection { get; }
    }

    public interface ITeamFoundationContextManager
    {
        ITeamFoundationContext CurrentContext { get; }
        event EventHandler<ContextChangedEventArgs> ContextChanged;
    }

    public class ContextChangedEventArgs : EventArgs
    {
        public ContextChangedEventArgs(ITeamFoundationContext newContext)
        {
            NewContext = newContext;
        }

        public ITeamFoundationContext NewContext { get; private set; }
    }
}
