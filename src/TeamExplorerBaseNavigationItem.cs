using System;
using Microsoft.TeamFoundation.Controls;
using System.Drawing;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// Base implementation for navigation items.
    /// </summary>
    public abstract class TeamExplorerBaseNavigationItem : TeamExplorerBase, ITeamExplorerNavigationItem
    {
        private string text;
        private Image image;
        /// <summary>
        /// Visible by default, so a new item shows until a subclass hides it.
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// Constructs a new navigation item.
        /// </summary>
        /// <param name="serviceProvider">Service container to resolve services from.</param>
        public TeamExplorerBaseNavigationItem(IServiceProvider serviceProvider)
        {
            // Stored for the base class, which resolves services from it.
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Gets or sets the text the user sees when viewing the navigation item.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                // Raise after storing, so listeners reading Text in the handler see the new value.
                RaisePropertyChanged("Text");
            }
        }

        /// <summary>
        /// Gets or sets the image the user sees when viewing the navigation item
        /// </summary>
        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                // Same order as Text: the field is set before listeners are told.
                RaisePropertyChanged("Image");
            }
        }

        /// <summary>
        /// Gets or sets if the navigation item is visible to the user.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                // Raised on every set, even when the value is unchanged.
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Invalidate the navigation item so it gets refreshed.
        /// </summary>
        public virtual void Invalidate()
        {
        }
              
        /// <summary>
        /// Executes some action when the navigation item is invoked.
        /// </summary>
        public virtual void Execute()
        {
        }
    }
}
