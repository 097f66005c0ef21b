// Stand-in for MahApps.Metro's dialogs (MahApps.Metro.Controls.Dialogs): a dialog is shown in the
// MetroWindow's dialog layer, over the window's content, and hidden by taking it out again.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// A dialog's content; its look is in Themes/Generic.xaml.
    /// </summary>
    public class BaseMetroDialog : ContentControl
    {
        static BaseMetroDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseMetroDialog), new FrameworkPropertyMetadata(typeof(BaseMetroDialog)));
        }

        /// <summary>
        /// Set while the dialog is in a window; completed when it is taken out. Its continuations
        /// run later, not inside the hide.
        /// </summary>
        private TaskCompletionSource<object> shown;

        /// <summary>
        /// Ends when the dialog is hidden (at once if it is not shown).
        /// </summary>
        public Task WaitUntilUnloadedAsync() => shown?.Task ?? Task.CompletedTask;

        /// <summary>
        /// A dialog already shown somewhere is hidden there first.
        /// </summary>
        internal void Show_in(Grid layer)
        {
            Hide();
            layer.Children.Add(this);
            layer.Visibility = Visibility.Visible;
            shown = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        internal void Hide()
        {
            if (Parent is Grid layer)
            {
                layer.Children.Remove(this);
                if (layer.Children.Count == 0)
                    layer.Visibility = Visibility.Collapsed;
            }
            shown?.TrySetResult(null);
        }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }

    public class MetroDialogSettings
    {
    }

    public class ProgressDialogController
    {
    }

    public interface IDialogCoordinator
    {
        Task ShowMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null);
        Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null);
        Task<TDialog> GetCurrentDialogAsync<TDialog>(object context) where TDialog : BaseMetroDialog;
    }

    /// <summary>
    /// Shows dialogs in the MetroWindow of the view registered for the context (a view model) with
    /// DialogParticipation.Register, or else in the application's main window. Callable from any
    /// thread: the work is done on the UI thread.
    /// </summary>
    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly IDialogCoordinator Instance = new DialogCoordinator();

        public Task ShowMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            return On_window(context, window => { dialog.Show_in(window.Dialog_layer); return Task.CompletedTask; });
        }

        public Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            dialog.Dispatcher.Invoke(dialog.Hide);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The dialog on top, if it is a TDialog; otherwise null.
        /// </summary>
        public Task<TDialog> GetCurrentDialogAsync<TDialog>(object context) where TDialog : BaseMetroDialog
        {
            return On_window(context, window => Task.FromResult(window.Dialog_layer.Children.OfType<UIElement>().LastOrDefault() as TDialog));
        }

        private static T On_window<T>(object context, System.Func<MetroWindow, T> work)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                DependencyObject view = DialogParticipation.View_of(context);
                MetroWindow window = ((view == null ? null : Window.GetWindow(view)) ?? Application.Current.MainWindow) as MetroWindow;
                if (window == null)
                    throw new System.InvalidOperationException("No MetroWindow shows the context " + context);
                return work(window);
            });
        }
    }

    /// <summary>
    /// Register="{Binding}" on a view names it as the place where its view model's dialogs show.
    /// </summary>
    public static class DialogParticipation
    {
        private static readonly Dictionary<object, DependencyObject> views = new Dictionary<object, DependencyObject>();

        public static readonly DependencyProperty RegisterProperty = DependencyProperty.RegisterAttached("Register", typeof(object), typeof(DialogParticipation), new PropertyMetadata(null, (d, e) =>
        {
            if (e.OldValue != null)
                views.Remove(e.OldValue);
            if (e.NewValue != null)
                views[e.NewValue] = d;
        }));

        public static object GetRegister(DependencyObject element) => element.GetValue(RegisterProperty);
        public static void SetRegister(DependencyObject element, object context) => element.SetValue(RegisterProperty, context);

        internal static DependencyObject View_of(object context) => context != null && views.TryGetValue(context, out DependencyObject view) ? view : null;
    }
}
