using System;
using System.ComponentModel;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Controls;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// Base for Team Explorer sections and navigation items.
    /// </summary>
    public abstract class TeamExplorerBase : IDisposable, INotifyPropertyChanged
    {
        private IServiceProvider serviceProvider;
        private ITeamFoundationContextManager contextManager;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the service container. Setting it follows the context manager of the new
        /// provider and stops following the previous one.
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
            set
            {
                if (contextManager != null) contextManager.ContextChanged -= ContextChanged;
                serviceProvider = value;
                contextManager = GetService<ITeamFoundationContextManager>();
                if (contextManager != null) contextManager.ContextChanged += ContextChanged;
            }
        }

        public T GetService<T>() where T : class
        {
            return serviceProvider == null ? null : serviceProvider.GetService(typeof(T)) as T;
        }

        /// <summary>
        /// Gets the current TFS context, or null without a context manager.
        /// </summary>
        protected ITeamFoundationContext CurrentContext
        {
            get { return contextManager == null ? null : contextManager.CurrentContext; }
        }

        /// <summary>
        /// Called when the TFS context changes.
        /// </summary>
        protected virtual void ContextChanged(object sender, ContextChangedEventArgs e)
        {
        }

        public void ShowNotification(string message, NotificationType type)
        {
            var teamExplorer = GetService<ITeamExplorer>();
            if (teamExplorer != null) teamExplorer.ShowNotification(message, type);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            // With no provider there is no context manager, so the event is no longer followed.
            ServiceProvider = null;
        }
    }
}
