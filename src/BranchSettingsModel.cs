/*
 * Holds the bindable list of branch colour settings; assigning Branches passes the new list to the
 * base SetValue.
 */
using System.Collections.ObjectModel;

namespace Obbero.TFS.BranchIndicator
{
    public sealed class BranchSettingsModel : BaseModel
    {
        private ObservableCollection<BranchSetting> _Branches;
        public ObservableCollection<BranchSetting> Branches
        {
            get { return _Branches; }
            set { SetValue("Branches", ref _Branches, value); }
        }        
    }
}
