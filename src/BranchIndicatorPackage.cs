using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using EnvDTE;
using EnvDTE80;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;

namespace Obbero.TFS.BranchIndicator
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    ///
    /// </summary>
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideAutoLoad(UIContextGuids80.NoSolution)]
    [Guid(GuidList.BranchIndicatorPackage)]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]

    public sealed class BranchIndicatorPackage : Package, IVsShellPropertyEvents, IVsSolutionEvents
    {
        /// <summary>
        /// Set only at the end of Initialize, so it stays null until then and also stays null if
        /// Initialize throws.
        /// </summary>
        private static BranchIndicatorPackage _Instance;
        private DTE dte = null;
        private DTE2 dte2 = null;
        private ITeamFoundationContextManager tfscm;
        private ITeamFoundationContext tfscontext;
        private VSWindow window;
        private IVsShell shell;
        private IVsSolution solution;
        private uint shellcookie;
        private uint solutioncookie;

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                base.Initialize();
                dte = (DTE)GetService(typeof(DTE));
                dte2 = (DTE2)dte;
                // Dependencies the runtime cannot find are looked up next to this package's own
                // assembly. This handler must be removed in Dispose.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                AttachShellEvents();
                AttachSolutionEvents();
                AttachToTFS();
                AttachWindow();
            }
            catch (Exception)
            {
                throw;
            }

            // expose instance
            _Instance = this;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                DetachTFSEvents();
                DetachWindow();
                DetachShellEvents();
                DetachSolutionEvents();
            }
            base.Dispose(disposing);
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // If the assembly was not loaded from a file, there is no folder to search. Returning
            // null lets the normal load failure go ahead.
            var codeBase = new Uri(GetType().Assembly.CodeBase);
            if (!codeBase.IsFile) return null;
            var assemblyPath = new FileInfo(codeBase.LocalPath);
            var referenceInfo = new AssemblyName(args.Name);
            var path = Path.Combine(assemblyPath.Directory.FullName, referenceInfo.Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }


        /// <summary>
        /// Gets the instance of the package.
        /// </summary>
        public static BranchIndicatorPackage Instance
        {
            get { return _Instance; }
        }

        private void AttachWindow()
        {
            try
            {
                // If the DTE main window is not ready yet, window keeps its previous value, which
                // is null on first load. CheckForSolutionInBranch then does nothing until the
                // shell leaves the zombie state and this runs again.
                window = new VSWindow(this.dte);
            }
            catch (NullReferenceException) { }
        }

        private void DetachWindow()
        {
            if (window != null) window.Reset();
        }

        private void AttachShellEvents()
        {
            DetachShellEvents();
            shell = GetService(typeof(SVsShell)) as IVsShell;
            // The cookie is cleared before advising. DetachShellEvents treats uint.MaxValue, not
            // 0, as "not advised".
            shellcookie = 0;
            if (shell != null) shell.AdviseShellPropertyChanges(this, out shellcookie);
        }

        private void DetachShellEvents()
        {
            if (shell != null)
            {
                // uint.MaxValue marks a cookie that has already been unadvised, so unadvising
                // never happens twice.
                if (shellcookie != uint.MaxValue)
                {
                    shell.UnadviseShellPropertyChanges(shellcookie);
                    shellcookie = uint.MaxValue;
                }
                shell = null;
            }
        }

        //Attach to VS events so we know when solution is loaded/closed
        private void AttachSolutionEvents()
        {
            DetachSolutionEvents();
            solution = GetService(typeof(SVsSolution)) as IVsSolution;
            solutioncookie = 0;
            if (solution != null) solution.AdviseSolutionEvents(this, out solutioncookie);
        }

        private void DetachSolutionEvents()
        {
            if (solution != null)
            {
                if (solutioncookie != uint.MaxValue)
                {
                    solution.UnadviseSolutionEvents(solutioncookie);
                    solutioncookie = uint.MaxValue;
                }
                solution = null;
            }
        }

        //Attach to VS events so we know when TFS is connected
        private void AttachToTFS()
        {
            // Detaching first keeps the handler from being added twice when the shell leaves the
            // zombie state and this runs again.
            DetachTFSEvents();
            tfscm = (ITeamFoundationContextManager)GetService(typeof(ITeamFoundationContextManager));
            if (tfscm != null) tfscm.ContextChanged += tfscm_ContextChanged;
        }

        private void DetachTFSEvents()
        {
            if (tfscm == null) return;
            tfscm.ContextChanged -= tfscm_ContextChanged;
        }

        int IVsShellPropertyEvents.OnShellPropertyChange(int propid, object var)
        {
            // Zombie turning false means the shell has finished starting. The main window and TFS
            // context manager are then available, so both are attached again.
            if (propid == ((int)__VSSPROPID.VSSPROPID_Zombie))
            {
                bool fZombified = System.Convert.ToBoolean(var);
                if (!fZombified)
                {
                    AttachWindow();
                    AttachToTFS();
                }
            }
            return VSConstants.S_OK;
        }


        public int OnAfterCloseSolution(object pUnkReserved)
        {
            if (window != null) window.Reset();
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Any failure while colouring is swallowed, so opening a solution never fails because of
        /// this package.
        /// </summary>
        public int OnAfterOpenSolution(Object pUnkReserved, int fNewSolution)
        {
            try
            {
                CheckForSolutionInBranch();
            }
            catch (Exception) { }
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        private void tfscm_ContextChanged(object sender, ContextChangedEventArgs e)
        {
            // The context is stored before the check because CheckForSolutionInBranch reads
            // tfscontext rather than taking it as a parameter.
            tfscontext = e.NewContext;
            CheckForSolutionInBranch();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void CheckForSolutionInBranch()
        {
                // With no main window title bar wrapper there is nothing to colour.
                if (window == null) return;
                var branch = this.GetBranchFromSolution(dte.Solution, tfscontext);
                // A solution outside any branch restores the original colours, so colours from a
                // previous solution do not stay.
                if (branch == null)
                {
                    window.Reset();
                    return;
                }
                var tfs = tfscontext.TeamProjectCollection.ConfigurationServer;
                var tfr = tfs.GetService<ITeamFoundationRegistry>();
                // The ID is the hash code of the branch root's server path, written as a string.
                // The Name is the path itself.
                var setting = new BranchSetting {ID = branch.Properties.RootItem.Item.GetHashCode().ToString()};
                setting.Name = branch.Properties.RootItem.Item;
                tfr.PopulateBranchColours(setting);
                // Transparent means no colour is configured. The bar and the text are set or reset
                // independently, so a branch can colour just one of them.
                if (setting.PrimaryColor != System.Windows.Media.Colors.Transparent)
                    window.ChangeTitleBar(setting.PrimaryColor,setting.Gradient);
                else 
                    window.ResetTitleBar();
                if (setting.SecondaryColor != System.Windows.Media.Colors.Transparent)
                    window.ChangeTitleFont(setting.SecondaryColor);
                else window.ResetTitleFont();
        }


    }
}
