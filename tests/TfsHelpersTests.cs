/*
 * Tests branch lookup against the in-memory stubs. The constructor creates root branch $/P/Main
 * with child $/P/Dev and maps $/P to /src/P in one workspace. Resolve wraps a solution path and an
 * optional context in mocks and calls GetBranchFromSolution. Cases cover a solution inside a child
 * branch, paths in no branch or no workspace, a missing context, and the order of GetBranches.
 */
using System;
using System.Linq;
using EnvDTE;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Moq;
using Xunit;

namespace Obbero.TFS.BranchIndicator.Tests
{
    public class TfsHelpersTests
    {
        private readonly TfsTeamProjectCollection collection = new TfsTeamProjectCollection(new TfsConfigurationServer());
        private readonly VersionControlServer vcs;

        public TfsHelpersTests()
        {
            // The stub collection returns its own VersionControlServer, so branches created here
            // are the ones reached through the context's TeamProjectCollection.
            vcs = collection.GetService<VersionControlServer>();
            vcs.CreateBranch("$/P/Main", null);
            vcs.CreateBranch("$/P/Dev", "$/P/Main");
            vcs.CreateWorkspace().Map("$/P", "/src/P");
        }

        private BranchObject Resolve(string solutionPath, bool connected = true)
        {
            var solution = Mock.Of<Solution>(s => s.FullName == solutionPath);
            // Not connected means a null context, not a context without a collection.
            var context = connected ? Mock.Of<ITeamFoundationContext>(c => c.TeamProjectCollection == collection) : null;
            return Mock.Of<IServiceProvider>().GetBranchFromSolution(solution, context);
        }

        [Fact]
        public void SolutionInChildBranchResolvesToThatBranch()
        {
            // /src/P/Dev/App.sln maps to $/P/Dev/App.sln, which lies under $/P/Dev and not under
            // $/P/Main.
            Assert.Equal("$/P/Dev", Resolve("/src/P/Dev/App.sln").Properties.RootItem.Item);
        }

        [Theory]
        [InlineData("/src/P/MainOld/App.sln")] // in no branch: "$/P/Main" must not match "$/P/MainOld/"
        [InlineData("/elsewhere/App.sln")]     // in no workspace
        [InlineData("")]                       // solution not saved
        public void SolutionOutsideAnyBranchResolvesToNull(string solutionPath)
        {
            Assert.Null(Resolve(solutionPath));
        }

        [Fact]
        public void NoContextResolvesToNull()
        {
            Assert.Null(Resolve("/src/P/Dev/App.sln", connected: false));
        }

        [Fact]
        public void GetBranchesWalksDepthFirstParentsBeforeChildren()
        {
            vcs.CreateBranch("$/P/Feature", "$/P/Dev");
            vcs.CreateBranch("$/P/Release", "$/P/Main");
            vcs.CreateBranch("$/Q/Main", null);

            var items = TfsHelpers.GetBranches(vcs).Select(b => b.Properties.RootItem.Item);

            // Feature, Dev's child, comes before Release, Main's later child, and the second root
            // $/Q/Main comes last.
            Assert.Equal(new[] { "$/P/Main", "$/P/Dev", "$/P/Feature", "$/P/Release", "$/Q/Main" }, items);
        }
    }
}
