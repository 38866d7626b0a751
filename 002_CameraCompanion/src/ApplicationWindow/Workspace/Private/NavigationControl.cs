/*
 * A WPF ContentControl with no behaviour of its own that exposes bindable dependency properties
 * for workspace navigation. These cover the visibility of the navigation area and of the warning
 * indicator, commands that switch to the live view, recordings or configuration workspace, flags
 * saying which of those is showing, and a warning count. Values are meant to be bound from a view
 * model and read by the control's template. Each CLR property is a thin GetValue/SetValue wrapper
 * over its registered property, so bindings, styles and triggers all act on the same stored value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.ApplicationWindow.Workspace.Private
{
    /// <summary>
    /// Control for navigating between workspaces.
    /// </summary>
    internal class NavigationControl : ContentControl
    {
        /// <summary>
        /// Registered without metadata, so each property starts at its type's default. That is
        /// Visibility.Visible for the visibility properties, null for the commands, false for the
        /// flags and 0 for the warning count.
        /// </summary>
        public static readonly DependencyProperty WorkspaceNavigationVisibilityProperty
            = DependencyProperty.Register(nameof(WorkspaceNavigationVisibility), typeof(Visibility), typeof(NavigationControl));

        public static readonly DependencyProperty WarningVisibilityProperty
            = DependencyProperty.Register(nameof(WarningVisibility), typeof(Visibility), typeof(NavigationControl));
        
        /// <summary>
        /// Until a binding supplies one, these commands are null, and anything in the template
        /// bound to them does nothing when clicked.
        /// </summary>
        public static readonly DependencyProperty ShowLiveViewCommandProperty
            = DependencyProperty.Register(nameof(ShowLiveViewCommand), typeof(ICommand), typeof(NavigationControl));

        public static readonly DependencyProperty ShowRecordingsCommandProperty
            = DependencyProperty.Register(nameof(ShowRecordingsCommand), typeof(ICommand), typeof(NavigationControl));

        public static readonly DependencyProperty ShowConfigurationCommandProperty
            = DependencyProperty.Register(nameof(ShowConfigurationCommand), typeof(ICommand), typeof(NavigationControl));
        
        /// <summary>
        /// The three showing flags are independent here. Nothing in this control keeps only one of
        /// them true.
        /// </summary>
        public static readonly DependencyProperty IsLiveViewWorkspaceShowingProperty
            = DependencyProperty.Register(nameof(IsLiveViewWorkspaceShowing), typeof(bool), typeof(NavigationControl));

        public static readonly DependencyProperty IsRecordingsWorkspaceShowingProperty
            = DependencyProperty.Register(nameof(IsRecordingsWorkspaceShowing), typeof(bool), typeof(NavigationControl));

        public static readonly DependencyProperty IsConfigurationWorkspaceShowingProperty
            = DependencyProperty.Register(nameof(IsConfigurationWorkspaceShowing), typeof(bool), typeof(NavigationControl));
        
        /// <summary>
        /// No validation or coercion is registered, so any int, including a negative one, is stored
        /// as given.
        /// </summary>
        public static readonly DependencyProperty NumberOfWarningsProperty
            = DependencyProperty.Register(nameof(NumberOfWarnings), typeof(int), typeof(NavigationControl));

        /// <summary>
        /// WPF bindings and styles set the value through SetValue directly and skip this setter.
        /// Any logic added to these setters would therefore not run for bound values.
        /// </summary>
        public Visibility WorkspaceNavigationVisibility
        {
            get { return (Visibility)GetValue(WorkspaceNavigationVisibilityProperty); }
            set { SetValue(WorkspaceNavigationVisibilityProperty, value); }
        }

        public Visibility WarningVisibility
        {
            get { return (Visibility)GetValue(WarningVisibilityProperty); }
            set { SetValue(WarningVisibilityProperty, value); }
        }
        
        public ICommand ShowLiveViewCommand
        {
            get { return (ICommand)GetValue(ShowLiveViewCommandProperty); }
            set { SetValue(ShowLiveViewCommandProperty, value); }
        }

        public ICommand ShowRecordingsCommand
        {
            get { return (ICommand)GetValue(ShowRecordingsCommandProperty); }
            set { SetValue(ShowRecordingsCommandProperty, value); }
        }

        public ICommand ShowConfigurationCommand
        {
            get { return (ICommand)GetValue(ShowConfigurationCommandProperty); }
            set { SetValue(ShowConfigurationCommandProperty, value); }
        }

        public bool IsLiveViewWorkspaceShowing
        {
            get { return (bool)GetValue(IsLiveViewWorkspaceShowingProperty); }
            set { SetValue(IsLiveViewWorkspaceShowingProperty, value); }
        }

        public bool IsRecordingsWorkspaceShowing
        {
            get { return (bool)GetValue(IsRecordingsWorkspaceShowingProperty); }
            set { SetValue(IsRecordingsWorkspaceShowingProperty, value); }
        }

        public bool IsConfigurationWorkspaceShowing
        {
            get { return (bool)GetValue(IsConfigurationWorkspaceShowingProperty); }
            set { SetValue(IsConfigurationWorkspaceShowingProperty, value); }
        }

        public int NumberOfWarnings
        {
            get { return (int)GetValue(NumberOfWarningsProperty); }
            set { SetValue(NumberOfWarningsProperty, value); }
        }
    }
}
