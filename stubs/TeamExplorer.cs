// Stand-in for Microsoft.TeamFoundation.Controls, Team Explorer's API, which is part of Visual
// Studio: the attribute, interfaces, enum and event arguments that the package names.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.TeamFoundation.Controls
{
    /// <summary>
    /// Marks a class that Team Explorer creates as a section of the page parentPageId.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TeamExplorerSectionAttribute : Attribute
    {
        public TeamExplorerSectionAttribute(string id, string parentPageId, int priority)
        {
        }
    }

    public interface ITeamExplorerSection : IDisposable, INotifyPropertyChanged
    {
        string Title { get; }
        object SectionContent { get; }
        void Initialize(object sender, SectionInitializeEventArgs e);
        void Loaded(object sender, SectionLoadedEventArgs e);
        void SaveContext(object sender, SectionSaveContextEventArgs e);
        void Refresh();
    }

    public interface ITeamExplorerNavigationItem : IDisposable, INotifyPropertyChanged
    {
        string Text { get; }
        Image Image { get; }
        bool IsVisible { get; }
        void Invalidate();
        void Execute();
    }

    public interface ITeamExplorer
    {
        void ShowNotification(string message, NotificationType type);
    }

    public enum NotificationType
    {
        Information,
        Warning,
        Error
    }

    public class SectionInitializeEventArgs : EventArgs
    {
        public SectionInitializeEventArgs(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        public IServiceProvider ServiceProvider { get; private set; }
    }

    public class SectionLoadedEventArgs : EventArgs
    {
    }

    public class SectionSaveContextEventArgs : EventArgs
    {
    }
}
