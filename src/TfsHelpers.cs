/*
 * Finds version control branches: it enumerates every branch depth-first from the root branches,
 * and matches a server path, or an open solution's file, to the branch whose root folder contains
 * it.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Obbero.TFS.BranchIndicator
{
    public static class TfsHelpers
    {
        public static BranchObject GetBranchFromSolution(this IServiceProvider provider, Solution solution, ITeamFoundationContext context)
        {
            if (context == null) { return null; }
            var vcs = context.TeamProjectCollection.GetService(typeof(VersionControlServer)) as VersionControlServer;

            // An unsaved or absent solution has an empty FullName; every failed step, including no
            // workspace mapping or no server path, returns null.
            if (string.IsNullOrWhiteSpace(solution.FullName) || vcs == null) { return null; }

            var workspace = vcs.TryGetWorkspace(solution.FullName);
            if (workspace == null) { return null; }

            var serverPath = workspace.TryGetServerItemForLocalItem(solution.FullName);
            if (string.IsNullOrWhiteSpace(serverPath)) { return null; }
                        
            return GetBranch(serverPath, vcs);
        }

        public static BranchObject GetBranch(string serverPath, VersionControlServer vcs)
        {
            serverPath = serverPath ?? String.Empty;

            foreach (var branch in GetBranches(vcs))
            {
                string item = branch.Properties.RootItem.Item;
                // A trailing slash is added before the case-insensitive prefix test, so $/P/Main
                // matches $/P/main/a.sln but not $/P/Main2/a.sln, nor the bare path $/P/Main
                // itself; the first match in enumeration order wins.
                if (serverPath.StartsWith(item.EndsWith("/") ? item : item + "/", StringComparison.OrdinalIgnoreCase)) { return branch; }
            }

            return null;
        }

        public static IEnumerable<BranchObject> GetBranches(VersionControlServer vcs)
        {
            foreach (var branch in vcs.QueryRootBranchObjects(RecursionType.OneLevel))
            {
                foreach(var child in RecurseBranches(branch, vcs))
                {
                    yield return child;
                }
            }
        }

        private static IEnumerable<BranchObject> RecurseBranches(BranchObject branch, VersionControlServer vcs)
        {
            // Yields the branch before its descendants, so parents always come before their
            // children.
            yield return branch;

            foreach(var child in vcs.QueryBranchObjects(branch.Properties.RootItem, RecursionType.OneLevel))
            {
                // A result with the branch's own root path is skipped, since recursing into it
                // would restart on the same branch without end.
                if (child.Properties.RootItem.Item == branch.Properties.RootItem.Item) { continue; }

                foreach (var grandChild in RecurseBranches(child, vcs))
                {
                    yield return grandChild;
                }
            }

            
        }
    }
}
