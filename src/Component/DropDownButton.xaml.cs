/*
 * Wraps a button, a toggle button and a popup list into one control that raises its own Click and
 * Select routed events. A click on the inner button is raised again as the control's bubbling
 * Click. Checking the toggle opens the popup and unchecking closes it. If the popup closes any
 * other way, it unchecks the toggle, so the two stay in step. Releasing the mouse on the list
 * reads the selected item, closes the popup and raises Select with the item or with one of its
 * properties chosen by SelectedValuePath.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PelvoRo.Component
{
    /// <summary>
    /// DropDownButton.xaml 的交互逻辑
    /// </summary>
    public partial class DropDownButton : UserControl
    {
        /// <summary>
        /// Registered with no metadata, so each of these four properties reads null until it is
        /// set.
        /// </summary>
        private static readonly DependencyProperty ButtonContentProperty =
           DependencyProperty.Register("ButtonContent", typeof(object),
           typeof(DropDownButton));

        private static readonly DependencyProperty DropDownMenuProperty =
           DependencyProperty.Register("DropDownMenu", typeof(IEnumerable<object>),
           typeof(DropDownButton));

        private static readonly DependencyProperty DisplayMemberPathProperty =
           DependencyProperty.Register("DisplayMemberPath", typeof(string),
           typeof(DropDownButton));

        private static readonly DependencyProperty SelectedValuePathProperty =
           DependencyProperty.Register("SelectedValuePath", typeof(string),
           typeof(DropDownButton));

        public DropDownButton()
        {
            InitializeComponent();
        }

        public object ButtonContent
        {
            get { return GetValue(ButtonContentProperty); }
            set { SetValue(ButtonContentProperty, value); }
        }

        public IEnumerable<object> DropDownMenu
        {
            get { return (IEnumerable<object>)GetValue(DropDownMenuProperty); }
            set { SetValue(DropDownMenuProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// Click bubbles, so containers can handle it; Select below is Direct and reaches only
        /// handlers on this control.
        /// </summary>
        private static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent
                     ("Click", RoutingStrategy.Bubble,
                     typeof(RoutedEventHandler), typeof(DropDownButton));

        private static readonly RoutedEvent SelectEvent =
            EventManager.RegisterRoutedEvent
                     ("Select", RoutingStrategy.Direct,
                     typeof(RoutedPropertyChangedEventHandler<object>),
                     typeof(DropDownButton));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Declared as RoutedEventHandler, so a handler added in code has to cast e to
        /// RoutedPropertyChangedEventArgs&lt;object&gt; to read NewValue. A handler named in XAML
        /// is bound with the registered handler type and takes RoutedPropertyChangedEventArgs&lt;object&gt;.
        /// </summary>
        public event RoutedEventHandler Select
        {
            add { AddHandler(SelectEvent, value); }
            remove { RemoveHandler(SelectEvent, value); }
        }

        /// <summary>
        /// Raising from this control makes it the event's source for outside handlers, not the
        /// inner button.
        /// </summary>
        private void PART_Button_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs
                                               (DropDownButton.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void PART_ListBox_MouseUp
             (object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;
            object valItem = lb.SelectedItem;

            // Unchecking the toggle closes the popup through the Unchecked handler, and
            // PART_Popup_Closed then clears the selection, so the item is read first.
            PART_ToggleButton.IsChecked = false;

            RoutedPropertyChangedEventArgs<object> args;

            // valItem is null when the release comes while nothing is selected. In that case, or
            // when SelectedValuePath is unset, NewValue is the item itself or null. OldValue is
            // always null.
            if (SelectedValuePath == null || valItem == null)
            {
                args = new RoutedPropertyChangedEventArgs<object>(null, valItem);
            }
            else
            {
                // The property is looked up by name on the item's runtime type. For example, with
                // SelectedValuePath "Id", an item whose Id is 7 gives NewValue 7.
                PropertyInfo pi = valItem.GetType().GetProperty(SelectedValuePath);
                object newVal = pi.GetValue(valItem, null);

                args = new RoutedPropertyChangedEventArgs<object>(null, newVal);
            }

            // RaiseEvent needs the routed event set on the args, so this has to come first.
            args.RoutedEvent = SelectEvent;
            RaiseEvent(args);
        }

        private void PART_ToggleButton_Checked
              (object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = true;
        }

        private void PART_ToggleButton_Unchecked
              (object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = false;
        }

        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            // When the toggle itself caused the close it is already unchecked, so the check skips
            // running the Unchecked handler a second time.
            if (PART_ToggleButton.IsChecked == true)
                PART_ToggleButton.IsChecked = false;

            // Set so no item appears highlighted.
            PART_ListBox.SelectedIndex = -1;
        }

        private void PART_ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Toggle width minus list width; for example, a 100-wide toggle and a 160-wide list
            // give -60, moving the popup 60 units left.
            PART_Popup.HorizontalOffset = PART_ToggleButton.ActualWidth
                                          - PART_ListBox.ActualWidth;
        }
    }
}
