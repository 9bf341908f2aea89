/*
 * Stores and reads a branch's two colours and gradient flag as per-user values in the Team
 * Foundation registry, under keys built from the branch ID, such as /Branch-123-PrimaryColor.
 */
using System.Windows.Media;
using Microsoft.TeamFoundation.Controls;
using Microsoft.TeamFoundation.Framework.Client;

namespace Obbero.TFS.BranchIndicator
{
    public static class TfsRegistryExtensions
    {
        public static void SetBranchColours(this ITeamFoundationRegistry registry, BranchSetting branch)
        {
            // Colours are stored in their string form, such as #FFFF0000 for red, which
            // ConvertFromString reads back in PopulateBranchColours.
            registry.SetUserValue(string.Format("/Branch-{0}-PrimaryColor", branch.ID), branch.PrimaryColor.ToString());
            registry.SetUserValue(string.Format("/Branch-{0}-SecondaryColor", branch.ID), branch.SecondaryColor.ToString());
            registry.SetUserValue(string.Format("/Branch-{0}-Gradient", branch.ID), branch.Gradient);            
        }

        public static void PopulateBranchColours(this ITeamFoundationRegistry registry, BranchSetting branch)
        {
            string primary = registry.GetUserValue<string>(string.Format("/Branch-{0}-PrimaryColor", branch.ID), null);
            string secondary = registry.GetUserValue<string>(string.Format("/Branch-{0}-SecondaryColor", branch.ID), null);

            // A missing or blank stored colour leaves Transparent; an unparseable one throws from
            // ConvertFromString to the caller.
            Color primaryColor = Colors.Transparent;
            Color secondaryColor = Colors.Transparent;

            if (!string.IsNullOrWhiteSpace(primary))
                primaryColor = (Color)ColorConverter.ConvertFromString(primary);
            if (!string.IsNullOrWhiteSpace(secondary))
                secondaryColor = (Color)ColorConverter.ConvertFromString(secondary);

            branch.PrimaryColor = primaryColor;
            branch.SecondaryColor = secondaryColor;
            // A missing gradient value reads as false.
            branch.Gradient = registry.GetUserValue<bool>(string.Format("/Branch-{0}-Gradient", branch.ID), false);

        }
    }
}
