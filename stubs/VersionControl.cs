// Stand-in for Microsoft.TeamFoundation.VersionControl.Client (TFS client API): an in-memory
// version control server holding branches with their parents and workspaces with folder mappings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum RecursionType
    {
        None,
        OneLevel
    }

    public sealed class ItemIdentifier
    {
        public ItemIdentifier(string item)
        {
            Item = item;
        }

        public string Item { get; private set; }
    }

    public sealed class BranchProperties
    {
        public ItemIdentifier RootItem { get; internal set; }
        public ItemIdentifier ParentBranch { get; internal set; }
    }

    public sealed class BranchObject
    {
        public BranchProperties Properties { get; internal set; }
    }

    public sealed class VersionControlServer
    {
        private readonly List<BranchObject> branches = new List<BranchObject>();
        private readonly List<Workspace> workspaces = new List<Workspace>();

        /// <summary>
        /// Fills the server: a branch at item, under parentItem, or a root branch when it is null.
        /// </summary>
        public BranchObject CreateBranch(string item, string parentItem)
        {
            var branch = new BranchObject
            {
                Properties = new BranchProperties
                {
                    RootItem = new ItemIdentifier(item),
                    ParentBranch = parentItem == null ? null : new ItemIdentifier(parentItem)
                }
            };
            branches.Add(branch);
            return branch;
        }

        /// <summary>
        /// Fills the server: a workspace whose folders are mapped with Workspace.Map.
        /// </summary>
        public Workspace CreateWorkspace()
        {
            var workspace = new Workspace();
            workspaces.Add(workspace);
            return workspace;
        }

        public Workspace TryGetWorkspace(string localPath)
        {
            return workspaces.FirstOrDefault(w => w.TryGetServerItemForLocalItem(localPath) != null);
        }

        /// <summary>
        /// The branches with no parent.
        /// </summary>
        public BranchObject[] QueryRootBranchObjects(RecursionType recursion)
        {
            return branches.Where(b => b.Properties.ParentBranch == null).ToArray();
        }

        /// <summary>
        /// The branch at item, then with OneLevel its direct children.
        /// </summary>
        public BranchObject[] QueryBranchObjects(ItemIdentifier item, RecursionType recursion)
        {
            return branches.Where(b => SameItem(b.Properties.RootItem, item)
                    || (recursion == RecursionType.OneLevel && SameItem(b.Properties.ParentBranch, item)))
                .ToArray();
        }

        private static bool SameItem(ItemIdentifier a, ItemIdentifier b)
        {
            return a != null && string.Equals(a.Item, b.Item, StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class Workspace
    {
        // Local folder ('/' separators, no trailing one) to server folder.
        private readonly Dictionary<string, string> mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Map(string serverItem, string localItem)
        {
            mappings[localItem.Replace('\\', '/').TrimEnd('/')] = serverItem.TrimEnd('/');
        }

        /// <summary>
        /// The server path of a local path under a mapped folder, the most specific mapping first;
        /// null outside the mappings.
        /// </summary>
        public string TryGetServerItemForLocalItem(string localItem)
        {
            var local = localItem.Replace('\\', '/');
            foreach (var mapping in mappings.OrderByDescending(m => m.Key.Length))
            {
                if (local.Equals(mapping.Key, StringComparison.OrdinalIgnoreCase)
                    || local.StartsWith(mapping.Key + "/", StringComparison.OrdinalIgnoreCase))
                    return mapping.Value + local.Substring(mapping.Key.Length);
            }
            return null;
        }
    }
}
