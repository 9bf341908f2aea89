/*
 * Finds the Visual Studio main WPF window from the DTE window handle, locates its title bar
 * element by looking up a type named MainWindowTitleBar in the window's own assembly, and
 * recolours the bar's background and the text of selected TextBlocks. The constructor captures the
 * original background and font brushes once, and the reset methods put those brushes back. Each
 * public change or reset method first checks that a title bar was found, then queues the actual
 * work on the element's dispatcher with InvokeAsync, so it returns before the change is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Diagnostics.CodeAnalysis;

namespace Obbero.TFS.BranchIndicator
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class VSWindow
    {
        private Window window;
        private Border titlebar;
        private readonly Brush originalTitleBarBrush;
        private readonly Brush originalTitleBarFontBrush;
        private readonly IntPtr Handle;
        /// <summary>
        /// Filled on the first FindTitleBar call and reused afterwards; RecurseChildControls reads
        /// it without a null check.
        /// </summary>
        private Type MainWindowTitleBarType = null; 

        /// <summary>
        /// If the handle is zero or no WPF source exists for it, window and titlebar stay null and
        /// the original brushes are never captured, so every public method returns without doing
        /// anything.
        /// </summary>
        public VSWindow(EnvDTE.DTE dte)
        {
            Handle = (IntPtr)dte.MainWindow.HWnd;
            window = GetWpfMainWindow();
            titlebar = FindTitleBar();

            if (titlebar != null)
            {
                originalTitleBarBrush = titlebar.Background;
                originalTitleBarFontBrush = GetTitleBarFontBrush();
            }
        }

        private Border FindTitleBar()
        {
            if (window == null) return null;
            // The type name is the window's namespace plus ".MainWindowTitleBar"; for a window
            // type in namespace N this looks up "N.MainWindowTitleBar".
            if (MainWindowTitleBarType == null) MainWindowTitleBarType = window.GetType().Assembly.GetType(string.Format("{0}.{1}", window.GetType().Namespace, "MainWindowTitleBar"));
            if (MainWindowTitleBarType == null) return null;
            // Takes the first breadth-first match; if that element is not a Border, the cast
            // yields null and the package behaves as if no title bar exists.
            return FindChildItemsNoRecursion(MainWindowTitleBarType, window, false)
                   .FirstOrDefault() as Border;
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private UIElement RecurseChildControls(FrameworkElement parent)
        {
            if (parent == null) return null;
            // Depth-first over the logical tree; a child that is not a FrameworkElement recurses
            // with null and returns null, so its branch is skipped.
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (MainWindowTitleBarType.IsAssignableFrom(child.GetType())) return child as UIElement;
                var ret = RecurseChildControls(child as FrameworkElement);
                if (ret != null) return ret;
            }
            return null;
        }

        /// <summary>
        /// Breadth-first, lazily evaluated walk of the visual tree below parent; parent itself is
        /// never tested.
        /// </summary>
        private static IEnumerable<DependencyObject> FindChildItemsNoRecursion(Type type, DependencyObject parent, bool many)
        {
            if (parent == null) yield break;

            Queue<DependencyObject> queue = new Queue<DependencyObject>();

            //start with only the children of the initial parameters
            var children = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < children; i++)
            {
                queue.Enqueue(VisualTreeHelper.GetChild(parent, i));
            }

            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                if (item != null)
                {
                    if (type.IsAssignableFrom(item.GetType()))
                    {
                        //only expose the item if it is the match
                        yield return item;
                        // With many false the walk ends at the first match, which is the one
                        // nearest the root; with many true it keeps going and also descends into
                        // the matched item's own children.
                        if (!many) yield break;
                    }

                    //add the children of this item
                    var subchildren = VisualTreeHelper.GetChildrenCount(item);
                    for (int i = 0; i < subchildren; i++)
                    {
                        queue.Enqueue(VisualTreeHelper.GetChild(item, i));
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public Window GetWpfMainWindow()
        {
            if (this.Handle == IntPtr.Zero) return null;
            // FromHwnd returns null for a handle that is not backed by a WPF HwndSource.
            var hwndSource = HwndSource.FromHwnd(this.Handle);
            if (hwndSource == null) return null;
            return hwndSource.RootVisual as Window;
        }

        public void Reset()
        {
            // Unlike the other public methods, this also requires the main window, because it uses
            // the window's dispatcher.
            if (window == null || titlebar == null) return;
            window.Dispatcher.InvokeAsync(DoReset);
        }

        private void DoReset()
        {
            DoResetTitleBar();
            DoResetTitleFont();
        }

        public void ResetTitleBar()
        {
            if (titlebar == null) return;
            titlebar.Dispatcher.InvokeAsync(DoResetTitleBar);
        }

        private void DoResetTitleBar()
        {
            titlebar.Background = originalTitleBarBrush;
        }

        public void ResetTitleFont()
        {
            if (titlebar == null) return;
            titlebar.Dispatcher.InvokeAsync(DoResetTitleFont);
        }

        private void DoResetTitleFont()
        {
            ChangeTitleFont(originalTitleBarFontBrush);
        }

        public void ChangeTitleBar(System.Windows.Media.Color colour, bool useGradient)
        {
            if (titlebar == null) return;
            // The brush returned by each lambda becomes the result of the DispatcherOperation,
            // which is not awaited here.
            if (useGradient) titlebar.Dispatcher.InvokeAsync<Brush>(() =>
            {
                LinearGradientBrush gradient = CreateGradientBrush(colour);
                titlebar.Background = gradient;
                return gradient;
            }
            );
            else titlebar.Dispatcher.InvokeAsync<Brush>(() =>
            {
                SolidColorBrush solid = new SolidColorBrush(colour);
                titlebar.Background = solid;
                return solid;
            }
);
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private LinearGradientBrush CreateGradientBrush(Color colour)
        {
            // Transparent is used at both ends when the original background is not a solid colour.
            Color orig = Colors.Transparent;
            if (originalTitleBarBrush is SolidColorBrush)
                orig = ((SolidColorBrush)originalTitleBarBrush).Color;
            // Stops run original at 0, the new colour at 0.25, and original again from 0.75
            // onward, along the default top-left to bottom-right direction.
            return new LinearGradientBrush(
                new GradientStopCollection 
                {   new GradientStop(orig,0), 
                    new GradientStop(colour,0.25), 
                    new GradientStop(orig,0.75) });
        }

        public void ChangeTitleFont(System.Windows.Media.Color colour)
        {
            if (titlebar == null) return;
            titlebar.Dispatcher.InvokeAsync(() => ChangeTitleFont(new System.Windows.Media.SolidColorBrush(colour)));
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void ChangeTitleFont(System.Windows.Media.Brush brush)
        {
            foreach (var b in FindChildItemsNoRecursion(typeof(System.Windows.Controls.TextBlock), titlebar,true).Cast<TextBlock>())
            {
                // Only TextBlocks whose text contains "Microsoft" are recoloured; all others keep
                // their foreground.
                if (b.Text.Contains("Microsoft")) //So we find the correct element
                    b.Foreground = brush;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private System.Windows.Media.Brush GetTitleBarFontBrush()
        {
            // Returns the first matching TextBlock's foreground, or null if none matches;
            // DoResetTitleFont later passes this value back unchanged.
            foreach (var b in FindChildItemsNoRecursion(typeof(System.Windows.Controls.TextBlock), titlebar, true).Cast<TextBlock>())
            {
                if (b.Text.Contains("Microsoft")) //So we find the correct element
                    return b.Foreground;
            }
            return null;
        }

    }
}
