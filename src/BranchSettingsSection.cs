/*
 * Shows a Team Explorer section listing every branch of the connected collection with its stored
 * colours, and writes changes back to the user's server registry. Loading, refreshing and
 * switching context each rebuild the list from the given context, and any property change on a
 * listed setting triggers a save. A save snapshots the list, writes it on a background task, then
 * asks the package to recheck the open solution's branch.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Controls;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// The last argument is the sort priority within the parent page.
    /// </summary>
    [TeamExplorerSection(BranchSettingsSection.SectionId, "0417A9A3-92E7-4DAD-9E9C-BB92B1F3A39B", 40)]
    public sealed class BranchSettingsSection : TeamExplorerBaseSection
    {
        public const string SectionId = "F4226B28-5460-4ED3-84C2-851285F89DB9";

        private readonly BranchSettingsModel Model;
        private readonly BranchSettingsView View;

        public BranchSettingsSection()
	      : base()
        {
            Title = "Branch Settings";
            Model = new BranchSettingsModel();
            View = new BranchSettingsView();
            // Created here so LoadSettings can call Clear and Add without a null check; the view
            // reaches it through the model bound below.
            Model.Branches = new ObservableCollection<BranchSetting>();
            View.DataContext = Model;
            SectionContent = View;
        }

        public void ShowError(string message)
        {
            ShowNotification(message, NotificationType.Error);
        }

        public override void Refresh()
        {
            base.Refresh();
            LoadSettings(CurrentContext);
        }

        public override void Loaded(object sender, SectionLoadedEventArgs e)
        {
            base.Loaded(sender, e);
            LoadSettings(CurrentContext);
        }

        protected override void ContextChanged(object sender, ContextChangedEventArgs e)
        {
            base.ContextChanged(sender, e);
            // Uses the context carried by the event rather than CurrentContext.
            LoadSettings(e.NewContext);
        }

        public override void SaveContext(object sender, SectionSaveContextEventArgs e)
        {

            base.SaveContext(sender, e); 
            // Runs off the UI thread with the context and the branch list captured now, so a later
            // context switch or reload does not change which collection or branches are written.
            var branches = Model.Branches.ToArray();
            // CurrentContext is passed as the task's state object and arrives in DoSave as obj.
            Task.Factory.StartNew(obj => DoSave(obj, branches), CurrentContext);

        }

        private void DoSave(object obj, BranchSetting[] branches)
        {
            var context = obj as ITeamFoundationContext;
            // A state object that is not a Team Foundation context saves nothing and skips the
            // package recheck.
            if (context == null) { return; }

            var registry = context.TeamProjectCollection.ConfigurationServer.GetService<ITeamFoundationRegistry>();

            // Every listed branch is written, not just the one that changed.
            foreach (var branchSetting in branches)
            {
                registry.SetBranchColours(branchSetting);
            }

            if (BranchIndicatorPackage.Instance != null)
                BranchIndicatorPackage.Instance.CheckForSolutionInBranch();          

        }

        private void LoadSettings(ITeamFoundationContext context)
        {
            // Clearing first makes each load replace the list instead of appending to it.
            Model.Branches.Clear();
            // Not connected: the list stays empty.
            if (context == null) { return; }

            var vcs = context.TeamProjectCollection.GetService<VersionControlServer>();
            var branches = TfsHelpers.GetBranches(vcs);

            var registry = context.TeamProjectCollection.ConfigurationServer.GetService<ITeamFoundationRegistry>();            

            foreach (var branch in branches)
            {
                // The ID is the root path's string hash code as decimal text, and it becomes part
                // of the registry key names for this branch.
                var setting = new BranchSetting { ID = branch.Properties.RootItem.Item.GetHashCode().ToString() };
                setting.Name = branch.Properties.RootItem.Item;
                   
                registry.PopulateBranchColours(setting);
                
                Model.Branches.Add(setting);
                // Subscribing only after PopulateBranchColours has filled in the stored values
                // keeps those assignments from reaching setting_PropertyChanged and saving during
                // the load.
                setting.PropertyChanged += setting_PropertyChanged;
            }
        }

        void setting_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change on any setting saves the whole list through SaveContext, each
            // time on a new background task.
            SaveContext(this, new SectionSaveContextEventArgs());            
        }               
    }
}
