// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): creates a view by type, sets its view model and tells the view model when its view is loaded and unloaded; message boxes and the open and save file dialogs.
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Logging;

namespace Telvonex.UI.Mvvm
{
    public interface IViewService
    {
        void Show<TWindow>(IWindowViewModelBase viewModel) where TWindow : Window, new();

        bool? ShowDialog<TWindow>(IViewModelBase owner, IDialogViewModelBase viewModel) where TWindow : Window, new();

        Task ShowAsync<TWindow>(IViewModelBase owner, IWindowViewModelBase viewModel) where TWindow : Window, new();

        /// <summary>A message box with an OK button and no icon.</summary>
        MessageBoxResult ShowMessageBox(IViewModelBase owner, string text, string caption);

        MessageBoxResult ShowMessageBox(IViewModelBase owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult ShowMessageBox(IViewModelBase owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);

        bool? ShowOpenFileDialog(IViewModelBase owner, OpenFileDialogSettings settings);

        bool? ShowSaveFileDialog(IViewModelBase owner, SaveFileDialogSettings settings);

        /// <summary>Gives the keyboard focus to the element of that name in the owner's view.</summary>
        void SetFocus(IViewModelBase owner, string elementName);
    }

    public class ViewService : IViewService
    {
        public void SetFocus(IViewModelBase owner, string elementName)
        {
            var view = owner.View == null ? null : owner.View.Element as FrameworkElement;
            var element = view == null ? null : view.FindName(elementName) as UIElement;
            if (element != null)
            {
                element.Focus();
            }
        }

        public MessageBoxResult ShowMessageBox(IViewModelBase owner, string text, string caption)
        {
            return ShowMessageBox(owner, text, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        static ViewService()
        {
            EventManager.RegisterClassHandler(typeof(FrameworkElement), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnViewLoaded));
            EventManager.RegisterClassHandler(typeof(FrameworkElement), FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnViewUnloaded));
        }

        public void Show<TWindow>(IWindowViewModelBase viewModel) where TWindow : Window, new()
        {
            var window = new TWindow { DataContext = viewModel };
            viewModel.CloseCommand = new RelayCommand(window.Close);
            window.Show();
        }

        public bool? ShowDialog<TWindow>(IViewModelBase owner, IDialogViewModelBase viewModel) where TWindow : Window, new()
        {
            var window = new TWindow { DataContext = viewModel, Owner = WindowOf(owner) };
            viewModel.CloseCommand = new RelayCommand(window.Close);
            var dialogResult = new RelayCommand<bool?>(result => window.DialogResult = result, result => result != true || IsValid(viewModel));
            viewModel.DialogResultCommand = dialogResult;
            viewModel.PropertyChanged += (sender, e) => dialogResult.RaiseCanExecuteChanged();
            return window.ShowDialog();
        }

        public Task ShowAsync<TWindow>(IViewModelBase owner, IWindowViewModelBase viewModel) where TWindow : Window, new()
        {
            var closed = new TaskCompletionSource<bool>();
            var window = new TWindow { DataContext = viewModel, Owner = WindowOf(owner) };
            viewModel.CloseCommand = new RelayCommand(window.Close);
            window.Closed += (sender, e) => closed.TrySetResult(true);
            window.Show();
            return closed.Task;
        }

        public MessageBoxResult ShowMessageBox(IViewModelBase owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            var window = WindowOf(owner);
            return window != null ? MessageBox.Show(window, text, caption, button, icon, defaultResult) : MessageBox.Show(text, caption, button, icon, defaultResult);
        }

        public MessageBoxResult ShowMessageBox(IViewModelBase owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var window = WindowOf(owner);
            return window != null ? MessageBox.Show(window, text, caption, button, icon) : MessageBox.Show(text, caption, button, icon);
        }

        public bool? ShowOpenFileDialog(IViewModelBase owner, OpenFileDialogSettings settings)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = settings.MultipleSelect };
            return ShowFileDialog(owner, dialog, settings);
        }

        public bool? ShowSaveFileDialog(IViewModelBase owner, SaveFileDialogSettings settings)
        {
            return ShowFileDialog(owner, new Microsoft.Win32.SaveFileDialog(), settings);
        }

        private static bool? ShowFileDialog(IViewModelBase owner, Microsoft.Win32.FileDialog dialog, FileDialogSettings settings)
        {
            dialog.DefaultExt = settings.DefaultExt ?? string.Empty;
            dialog.Filter = settings.Filter ?? string.Empty;
            dialog.Title = settings.Title ?? string.Empty;
            dialog.InitialDirectory = settings.InitialDirectory ?? string.Empty;
            dialog.FileName = settings.FileName ?? string.Empty;
            var window = WindowOf(owner);
            var result = window != null ? dialog.ShowDialog(window) : dialog.ShowDialog();
            if (result == true)
            {
                settings.FileName = dialog.FileName;
            }

            return result;
        }

        /// <summary>A dialog closes with true (OK) only when its view model reports no validation error.</summary>
        private static bool IsValid(IDialogViewModelBase viewModel)
        {
            var errors = viewModel as System.ComponentModel.IDataErrorInfo;
            return errors == null || string.IsNullOrEmpty(errors.Error);
        }

        private static Window WindowOf(IViewModelBase owner)
        {
            return owner != null && owner.View != null ? Window.GetWindow(owner.View.Element) : null;
        }

        private static ViewModelBase ViewModelOf(object sender)
        {
            var element = sender as FrameworkElement;
            var parent = element == null ? null : (element.Parent ?? System.Windows.Media.VisualTreeHelper.GetParent(element)) as FrameworkElement;
            var viewModel = element == null ? null : element.DataContext as ViewModelBase;
            return viewModel != null && (parent == null || !ReferenceEquals(parent.DataContext, viewModel)) ? viewModel : null;
        }

        private static async void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModelOf(sender);
            if (viewModel == null || e.OriginalSource != sender)
            {
                return;
            }

            viewModel.View = new View((FrameworkElement)sender);
            try
            {
                await viewModel.OnLoadedAsync();
            }
            catch (System.Exception ex)
            {
                Log.Error("Loading view model {0} failed: {1}", viewModel.GetType().Name, ex);
                throw;
            }
        }

        private static void OnViewUnloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModelOf(sender);
            if (viewModel != null && e.OriginalSource == sender)
            {
                viewModel.OnUnloaded();
            }
        }

        private class View : IView
        {
            public View(FrameworkElement element)
            {
                Element = element;
            }

            public UIElement Element { get; private set; }
        }
    }
}
