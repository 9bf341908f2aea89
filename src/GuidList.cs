namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// Helper class that exposes all GUIDs used across VS Package.
    /// </summary>
    internal static class GuidList
    {
        /// <summary>
        /// Must stay identical to the package's Guid attribute. Changing it registers a different
        /// package.
        /// </summary>
        public const string BranchIndicatorPackage = "03186dd1-adf9-4da9-84d5-7c107e6a7cc0";
    };
}
