/*
 * Holds one branch's identifier, name, two colours and gradient flag as bindable properties. Each
 * setter stores the value through BaseModel.SetValue, which raises PropertyChanged with the given
 * name on every assignment, even when the value is unchanged. A grid bound to Name, PrimaryColor,
 * SecondaryColor and Gradient therefore picks up each change.
 */
using System.Windows.Media;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// The colours of one branch. Transparent means no colour is configured.
    /// </summary>
    public sealed class BranchSetting : BaseModel
    {
        private string _ID;
        public string ID
        {
            get { return _ID; }
            // The name string must match the property name exactly, or bound views are not told of
            // the change.
            set { SetValue("ID", ref _ID, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetValue("Name", ref _Name, value); }
        }

        private Color _PrimaryColor;
        public Color PrimaryColor
        {
            get { return _PrimaryColor; }
            set { SetValue("PrimaryColor", ref _PrimaryColor, value); }
        }

        private Color _SecondaryColor;
        public Color SecondaryColor
        {
            get { return _SecondaryColor; }
            set { SetValue("SecondaryColor", ref _SecondaryColor, value); }
        }

        private bool _Gradient;
        public bool Gradient
        {
            get { return _Gradient; }
            set { SetValue("Gradient", ref _Gradient, value); }
        }
    }
}
