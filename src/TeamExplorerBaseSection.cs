using Microsoft.TeamFoundation.Controls;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// Base implementation for Team Explorer sections.
    /// </summary>
    public abstract class TeamExplorerBaseSection : TeamExplorerBase, ITeamExplorerSection
    {
        private string title;
        private object sectionContent;

        /// <summary>
        /// Gets or sets the title shown in the section header.
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the content shown in the section.
        /// </summary>
        public object SectionContent
        {
            get { return sectionContent; }
            set
            {
                sectionContent = value;
                RaisePropertyChanged("SectionContent");
            }
        }

        /// <summary>
        /// Takes the service provider that Team Explorer hands to the section.
        /// </summary>
        public virtual void Initialize(object sender, SectionInitializeEventArgs e)
        {
            ServiceProvider = e.ServiceProvider;
        }

        public virtual void Loaded(object sender, SectionLoadedEventArgs e)
        {
        }

        public virtual void SaveContext(object sender, SectionSaveContextEventArgs e)
        {
        }

        public virtual void Refresh()
        {
        }
    }
}
