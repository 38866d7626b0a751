/*
 * Turns an editable combo box into a type-to-filter list of SiteViewModel items. Each typed
 * character is caught in OnKeyUp, stored as currentFilter, and applied by RefreshFilter.
 * RefreshFilter swaps ItemsSource between the full UnfilteredItems and a list of items whose Name
 * contains the filter, ignoring case, ordered by SiteNameCustomSorter. oldFilter holds the text as
 * it was before the last key, so typing can be told apart from navigation. Closing the drop-down,
 * Tab or Return clear the filter again. OnKeyUp uses the editable text box, so the template must
 * supply PART_EditableTextBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CameraCompanion.Components.LogIn
{
    [TemplatePart(Name = "PART_ToggleButton", Type = typeof(ToggleButton))]
    public class FilteredComboBox : ComboBox
    {
        #region Overrides
        /// <summary>
        /// The handler is taken off the previous toggle button before the parts are looked up
        /// again, so re-applying the template does not leave duplicate subscriptions.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (toggleButton != null)
            {
                toggleButton.PreviewMouseLeftButtonDown -= ToggleButton_OnPreviewMouseLeftButtonDown;
            }

            editableTextBox = GetTemplateChild(TextBoxName) as TextBox;
            toggleButton = GetTemplateChild(ToggleButtonName) as ToggleButton;

            if (toggleButton != null)
            {
                toggleButton.PreviewMouseLeftButtonDown += ToggleButton_OnPreviewMouseLeftButtonDown;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    IsDropDownOpen = false;
                    // SelectedIndex is -1 when the typed text matches no item; the first item of
                    // the current list is chosen instead.
                    if (SelectedIndex == -1)
                    {
                        SelectedIndex = 0;
                    }
                    break;

                case Key.Escape:
                    IsDropDownOpen = false;
                    // Text is set after SelectedIndex because selecting an item overwrites the
                    // text box; this order puts the typed filter back.
                    SelectedIndex = 0;
                    Text = currentFilter;
                    break;
                case Key.Down:
                    if (!IsDropDownOpen)
                    {
                        // The base class may move the selection and replace Text when it handles
                        // the key. The typed text is restored afterwards and the filter
                        // re-applied, so opening the list does not lose what was typed.
                        IsDropDownOpen = true;
                        oldFilter = Text;
                        base.OnPreviewKeyDown(e);
                        Text = currentFilter = oldFilter;
                        RefreshFilter();
                        return;
                    }
                    else base.OnPreviewKeyDown(e);
                    break;
                default: base.OnPreviewKeyDown(e); break;
            }
            // Recorded after the key is handled so OnKeyUp can compare and see whether this key
            // changed the text.
            oldFilter = Text;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Arrow, Escape and Shift keys do not change the typed text, so they must not start a
            // new filter.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Escape || e.Key == Key.RightShift || e.Key == Key.LeftShift) return;

            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    if (SelectedIndex == -1)
                    {
                        SelectedIndex = 0;
                    }
                    ClearFilter();
                    return;

                default:
                    if (Text != oldFilter || string.IsNullOrEmpty(Text))
                    {
                        // The caret position is saved because resetting the selection and Text
                        // moves it to another place.
                        var selectionStart = editableTextBox.SelectionStart;

                        var str = Text;
                        // The text is captured first because changing the selection and
                        // ItemsSource overwrites it. For example, typing "ab" sets currentFilter
                        // to "ab", shows only matching sites with the first one selected, and puts
                        // "ab" back in the box.
                        SelectedIndex = -1;
                        currentFilter = str;
                        RefreshFilter();
                        IsDropDownOpen = true;
                        SelectedIndex = 0;
                        Text = str;
                        editableTextBox.SelectionStart = selectionStart;
                    }
                    break;
            }
            base.OnKeyUp(e);
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Focus moving to a button or a drop-down item, such as the toggle or a clicked entry,
            // keeps the current state untouched.
            if (((e.NewFocus is ButtonBase) || (e.NewFocus is ComboBoxItem)))
            {
                return;
            }

            if (SelectedIndex == -1)
            {
                // If the filter matched nothing, the full list is restored before index 0 is
                // selected, so there is a first item to select.
                if (ItemsSource != null && !ItemsSource.GetEnumerator().MoveNext())
                {
                    ClearFilter();
                }

                SelectedIndex = 0;                
            }
            else
            {
                // Re-selecting the same index forces the text box to show the selected item's text
                // instead of any partial typing.
                var index = SelectedIndex;
                SelectedIndex = -1;
                Text = string.Empty;
                SelectedIndex = index;
            }
            
            base.OnPreviewLostKeyboardFocus(e);
        }

        #endregion

        #region Private members

        #region Contants
        private const string TextBoxName = "PART_EditableTextBox";
        private const string ToggleButtonName = "PART_ToggleButton";
        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty UnfilteredItemsProperty =
            DependencyProperty.Register("UnfilteredItems",
                                        typeof(IEnumerable<SiteViewModel>),
                                        typeof(FilteredComboBox),
                                        new PropertyMetadata(OnUnfilteredItemsChanged));
        #endregion

        private TextBox editableTextBox;
        private ToggleButton toggleButton;


        /// <summary>
        /// An empty currentFilter means no filtering; RefreshFilter then shows UnfilteredItems
        /// unchanged.
        /// </summary>
        private string oldFilter = string.Empty;
        private string currentFilter = string.Empty;

        #endregion

        #region Public Properties

        public IEnumerable<SiteViewModel> UnfilteredItems
        {
            get { return (IEnumerable<SiteViewModel>)GetValue(UnfilteredItemsProperty); }
            set { SetValue(UnfilteredItemsProperty, value); }
        }

        #endregion

        #region Constructor

        public FilteredComboBox()
        {
            DropDownClosed += DropDownMenuClosed;
            IsEditable = true;
            ItemsSource = UnfilteredItems;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clicking the drop-down button moves focus into the text box, so the user can keep
        /// typing.
        /// </summary>
        private void ToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            editableTextBox.Focus();
        }

        private void DropDownMenuClosed(object sender, EventArgs e)
        {
            ClearFilter();
        }

        private static void OnUnfilteredItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FilteredComboBox)d).RefreshFilter();
        }

        private void ClearFilter()
        {
            currentFilter = string.Empty;
            RefreshFilter();
        }

        private void RefreshFilter()
        {
            if (string.IsNullOrEmpty(currentFilter))
            {
                ItemsSource = UnfilteredItems;
            }
            else
            {
                // For example, the filter "cam" keeps names like "Camera 1" and "Main CAM", then
                // sorts them with a comparer that is given the filter text.
                ItemsSource =
                    UnfilteredItems.Where(site => site.Name.ToUpperInvariant().Contains(currentFilter.ToUpperInvariant()))
                        .OrderBy(i => i.Name, new SiteNameCustomSorter(currentFilter)).ToList();
            }
        }

        #endregion
    }
}
