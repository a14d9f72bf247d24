using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Controls.ValidationRules;

namespace Lorleno.Installer.Controls
{
    public partial class AutoCompleteTextBox
    {
        /// <summary>
        /// The default list is one instance shared by every control. The shown code only replaces
        /// the value and never adds to it.
        /// </summary>
        public static readonly DependencyProperty AutoItemsProperty =
            DependencyProperty.Register(
                "AutoCompleteItems",
                typeof(IEnumerable<ListBoxItem>),
                typeof(AutoCompleteTextBox),
                new PropertyMetadata(new List<ListBoxItem>()));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(String), typeof(AutoCompleteTextBox));

        public static readonly DependencyProperty DirectGetterProperty =
            DependencyProperty.Register(
                "DirectGetter", typeof(Func<IEnumerable<String>>), typeof(AutoCompleteTextBox));

        public static readonly DependencyProperty CachedGetterProperty =
            DependencyProperty.Register(
                "CachedGetter", typeof(Func<IEnumerable<String>>), typeof(AutoCompleteTextBox));

        public static readonly DependencyProperty RefreshErrorProperty =
            DependencyProperty.Register(
                "RefreshError", typeof(EventHandler<ErrorEventArgs>), typeof(AutoCompleteTextBox));

        public static readonly DependencyProperty TextChangedProperty =
            DependencyProperty.Register(
                "TextChanged", typeof(EventHandler<TextChangedEventArgs>), typeof(AutoCompleteTextBox));

        private readonly AutoCompleteSource _itemSource = new AutoCompleteSource();

        private Window _parentWindow;

        public AutoCompleteTextBox()
        {
            this.InitializeComponent();

            this.Loaded += OnLoaded;

            this.GotFocus += OnGotFocus;

            // Items can arrive from a pool thread during Refresh, so filtering is posted to the UI
            // thread. Every added item triggers a full filter pass again.
            _itemSource.Items.CollectionChanged +=
                (_, e) => this.Dispatcher.BeginInvoke((Action)(() => this.OnItemsChanged())); 
        }

        #region Event Handlers

        private void OnGotFocus(Object sender, RoutedEventArgs e)
        {
            // The button is disabled while a refresh runs, so gaining focus does not start a
            // second one.
            if (_refreshButton.IsEnabled)
            {
                this.Refresh(false);
            }
        }

        #endregion

        public IEnumerable<ListBoxItem> AutoCompleteItems
        {
            get { return (IEnumerable<ListBoxItem>)GetValue(AutoItemsProperty); }

            set { SetValue(AutoItemsProperty, value); }
        }

        public Func<IEnumerable<String>> DirectGetter
        {
            get { return (Func<IEnumerable<String>>)this.GetValue(DirectGetterProperty); }

            set { this.SetValue(DirectGetterProperty, value); }
        }

        /// <summary>
        /// Getter which will be potentially former once.
        /// </summary>
        public Func<IEnumerable<String>> CachedGetter
        {
            get { return (Func<IEnumerable<String>>)this.GetValue(CachedGetterProperty); }

            set { this.SetValue(CachedGetterProperty, value); }
        }

        public EventHandler<ErrorEventArgs> RefreshError
        {
            get { return (EventHandler<ErrorEventArgs>)this.GetValue(RefreshErrorProperty); }

            set { this.SetValue(RefreshErrorProperty, value); }
        }

        public EventHandler<TextChangedEventArgs> TextChanged
        {
            get { return (EventHandler<TextChangedEventArgs>)this.GetValue(TextChangedProperty); }

            set { this.SetValue(TextChangedProperty, value); }
        }

        /// <summary>
        /// Having passed bool value refreshes autocomplete items.
        /// <br/>
        /// <param name="isDirectGetter">
        /// If true direct getter will be used; cached getter will be used otherwise.
        /// </param>
        /// </summary>
        public void Refresh(Boolean isDirectGetter)
        {
            // Direct always means DirectGetter with no fallback. Otherwise CachedGetter is used,
            // falling back to DirectGetter. If neither is set, nothing happens and the current
            // items stay.
            var getter = isDirectGetter ? this.DirectGetter : this.CachedGetter ?? this.DirectGetter;

            if (getter == null)
            {
                return;
            }

            // The disabled button doubles as the busy flag. It is re-enabled even after a failure.
            _refreshButton.IsEnabled = false;

            _itemSource.Items.Clear();

            ThreadPool.QueueUserWorkItem(
                _ =>
                {
                    try
                    {
                        IEnumerable<String> items = null;

                        // NOTE: we don't wanna make sync code async
                        this.Dispatcher.Invoke(
                            () =>
                            {
                                // The getter runs on the UI thread while the worker waits, so it
                                // may touch UI objects. If it returns a lazy sequence, enumerating
                                // it below happens on the pool thread.
                                try
                                {
                                    items = getter();
                                }
                                catch (Exception ex)
                                {
                                    // On failure, items stays null and nothing is added.
                                    this.RefreshError.Raise(this, new ErrorEventArgs(ex.Message));
                                }
                            });

                        if (items != null)
                        {
                            foreach (var item in items)
                            {
                                ((IProducerConsumerCollection<String>)_itemSource.Items).TryAdd(item);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // RefreshError is a dependency property, so it is read on the UI thread.
                        this.Dispatcher.Invoke(() => this.RefreshError.Raise(this, new ErrorEventArgs(ex.Message)));
                    }

                    this.Dispatcher.Invoke(() => _refreshButton.IsEnabled = true);
                });
        }

        /// <summary>
        /// Sets valuees getter that will be invoked every time even if no need for such (excess disk reading/web request).
        /// <br/>
        /// <param name="getter">Items getter</param>
        /// </summary>
        public void SetItemDirectGetter(Func<IEnumerable<String>> getter)
        {
            this.DirectGetter = getter;
        }

        /// <summary>
        /// Sets values getter that will be invoked only once. Can be slightly different from real value.
        /// <br/>
        /// <param name="getter">Items getter</param>
        /// </summary>
        public void SetItemCacheGetter(Func<IEnumerable<String>> getter)
        {
            this.CachedGetter = getter;
        }

        public String Text
        {
            get { return (String)GetValue(TextProperty); }

            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The handler moves from the previous window to the current one, so it is added once.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (_parentWindow != null)
            {
                _parentWindow.LocationChanged -= OnParentWindowLocationChanged;
            }

            _parentWindow = Window.GetWindow(this);

            if (_parentWindow == null)
            {
                return;
            }

            _parentWindow.LocationChanged += OnParentWindowLocationChanged;
        }

        private void OnParentWindowLocationChanged(Object sender, EventArgs ev)
        {
            // The popup does not follow window moves on its own. Changing the offset forces it
            // to position itself again.
            popup.HorizontalOffset++;
            popup.HorizontalOffset--;
        }

        private void OnItemClicked(Object sender, MouseButtonEventArgs e)
        {
            this.SetText(((HighlightedTextBlock)sender).Text);
        }

        private void OnItemsChanged()
        {
            if (_itemSource == null)
            {
                return;
            }

            // The match is a case-insensitive substring, and an empty text lists everything. Exact
            // matches are left out. Example: for text "ab" and items "Abc", "ab", "xy", only "abc"
            // is shown, in lower case.
            var filter = Text == null ? String.Empty : Text.ToLower();

            var matches = _itemSource.Items.ToArray().Select(x => x.ToLower())
                              .Where(x => String.IsNullOrEmpty(filter) || (x.Contains(filter) & filter != x))
                              .ToArray();

            // Deferred query: each enumeration, such as Any() or the ListBox, builds new item
            // objects.
            AutoCompleteItems = matches.Select(
                x => new ListBoxItem { Text = x, Pattern = filter });

            // Focus goes back to the text box on every filter pass, including those caused by
            // background arrivals.
            Keyboard.Focus(textBox);
        }

        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // Copies the consumer's LorlenoValidationRule rules onto the inner box's binding, so
            // errors show on the visible box. The copy is skipped if rules already exist, so a
            // second Loaded adds none. Each clone is its own instance.
            var parentBinding = BindingOperations.GetBinding(this, TextProperty);

            if (parentBinding == null)
            {
                return;
            }

            var textBoxBinding = BindingOperations.GetBinding(textBox, TextBox.TextProperty);

            if (textBoxBinding == null || textBoxBinding.ValidationRules.Any())
            {
                return;
            }

            foreach (var rule in parentBinding.ValidationRules.OfType<LorlenoValidationRule>())
            {
                textBoxBinding.ValidationRules.Add((ValidationRule)rule.Clone());
            }
        }

        private void OnLostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
            // The popup stays open only while focus moves between the text box and the list.
            popup.IsOpen = e.NewFocus == listBox || e.NewFocus == textBox;
        }

        private void OnTextChanged(Object sender, TextChangedEventArgs e)
        {
            // Text must be updated first, because filtering reads it.
            Text = textBox.Text;

            // NOTE: this will update autocomplete items
            OnItemsChanged();

            // NOTE: we will have popup open if something was found
            popup.IsOpen = AutoCompleteItems.Any();

            // NOTE: notify subscribers about the text change
            TextChanged.Raise(this, e);
        }

        private void SetText(String text, Boolean closePopup = true)
        {
            Text = text;

            Keyboard.Focus(textBox);

            textBox.SelectionStart = textBox.Text.Length;

            popup.IsOpen = !closePopup;
        }

        // NOTE: show popup at first on keyboard focus if any item was found
        private void TextBoxGotKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
            popup.IsOpen = AutoCompleteItems.Any();
        }

        // NOTE: we can use arrows to change selection while popup is opened
        private void TextBoxPreviewKeyDown(Object sender, KeyEventArgs e)
        {
            if (!popup.IsOpen)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                    e.Handled = true;
                    // Wraps around. With 3 items, Up from 0 gives 2 and Down from 2 gives 0. With
                    // no selection (-1), Up gives 1 and Down gives 0. An empty list has nothing to
                    // select.
                    if (listBox.Items.Count > 0)
                        listBox.SelectedIndex = (listBox.SelectedIndex - 1 + listBox.Items.Count) % listBox.Items.Count;

                    break;

                case Key.Down:
                    e.Handled = true;
                    if (listBox.Items.Count > 0)
                        listBox.SelectedIndex = (listBox.SelectedIndex + 1) % listBox.Items.Count;

                    break;

                case Key.Return:
                    // Enter is consumed even with no selection, so it does nothing else while the
                    // popup is open.
                    e.Handled = true;
                    if (listBox.SelectedItem != null)
                    {
                        this.SetText(((ListBoxItem)listBox.SelectedItem).Text);
                    }

                    break;
            }
        }

        private void OnRefreshButtonClick(Object sender, RoutedEventArgs e)
        {
            this.Refresh(true);
        }

        #region Helper Types

        /// <summary>
        /// Inside this class the name means this type, not the WPF ListBoxItem.
        /// </summary>
        public class ListBoxItem
        {
            public String Pattern { get; set; }

            public String Text { get; set; }
        }

        #endregion
    }
}
