// Stand-in for Microsoft.TeamFoundation.Framework.Client (TFS client API): the server's per-user
// registry, kept in memory by path.
using System.Collections.Generic;

namespace Microsoft.TeamFoundation.Framework.Client
{
    /// <summary>
    /// Values last only as long as this object, unlike TFS's server-stored registry.
    /// </summary>
    public interface ITeamFoundationRegistry
    {
        T GetUserValue<T>(string path, T defaultValue);
        void SetUserValue<T>(string path, T value);
    }

    internal sealed class TeamFoundationRegistry : ITeamFoundationRegistry
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public T GetUserValue<T>(string path, T defaultValue)
        {
            object value;
            return values.TryGetValue(path, out value) ? (T)value : defaultValue;
        }

        public void SetUserValue<T>(string path, T value)
        {
            values[path] = value;
        }
    }
}
