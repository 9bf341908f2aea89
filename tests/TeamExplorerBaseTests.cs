/*
 * Checks TeamExplorerBase's wiring through a navigation item built over a mocked service provider.
 * A ContextChanged event raised on the mocked context manager must reach the item's override until
 * Dispose unhooks it. ShowNotification must be forwarded to the mocked Team Explorer.
 */
using System;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Controls;
using Moq;
using Xunit;

namespace Obbero.TFS.BranchIndicator.Tests
{
    public class TeamExplorerBaseTests
    {
        private sealed class Item : TeamExplorerBaseNavigationItem
        {
            public int Changes;
            public ITeamFoundationContext SeenContext;

            public Item(IServiceProvider serviceProvider) : base(serviceProvider) { }

            /// <summary>
            /// Reads CurrentContext inside the handler, so the test checks that the manager's
            /// current context is already visible when the event arrives.
            /// </summary>
            protected override void ContextChanged(object sender, ContextChangedEventArgs e)
            {
                Changes++;
                SeenContext = CurrentContext;
            }
        }

        private readonly Mock<ITeamFoundationContextManager> manager = new Mock<ITeamFoundationContextManager>();
        private readonly Mock<ITeamExplorer> teamExplorer = new Mock<ITeamExplorer>();
        private readonly Item item;

        public TeamExplorerBaseTests()
        {
            var provider = new Mock<IServiceProvider>();
            // Only these two service types are set up; Moq answers any other request with null.
            provider.Setup(p => p.GetService(typeof(ITeamFoundationContextManager))).Returns(manager.Object);
            provider.Setup(p => p.GetService(typeof(ITeamExplorer))).Returns(teamExplorer.Object);
            item = new Item(provider.Object);
        }

        [Fact]
        public void ContextChangeReachesTheItemUntilDisposed()
        {
            var context = Mock.Of<ITeamFoundationContext>();
            manager.SetupGet(m => m.CurrentContext).Returns(context);

            // This only reaches the item if it subscribed when it received the provider at
            // construction.
            manager.Raise(m => m.ContextChanged += null, new ContextChangedEventArgs(context));
            Assert.Equal(1, item.Changes);
            Assert.Same(context, item.SeenContext);

            item.Dispose();
            // Dispose clears the provider and unhooks the handler, so this second raise leaves the
            // count at 1.
            manager.Raise(m => m.ContextChanged += null, new ContextChangedEventArgs(null));
            Assert.Equal(1, item.Changes);
        }

        [Fact]
        public void NotificationGoesToTeamExplorer()
        {
            item.ShowNotification("failed", NotificationType.Error);
            teamExplorer.Verify(t => t.ShowNotification("failed", NotificationType.Error));
        }
    }
}
