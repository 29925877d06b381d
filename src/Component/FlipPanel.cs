/*
 * Stacks two content presenters in one grid cell, each bound to a property of the panel, and keeps
 * exactly one of them visible, with a round toggle button in an auto-sized row beneath. The
 * button's IsChecked is bound two-way to IsFlipped, so a click and a set from code take the same
 * path: the property's change callback swaps the presenters' Visibility and then raises Flip. The
 * front shows first only because IsFlipped defaults to false and the back presenter starts
 * collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PelvoRo.Component
{
    /// <summary>
    /// Shows FrontContent, or BackContent while IsFlipped is true; the round button under the
    /// content turns it over. Built in code, not XAML, so that its user can name the elements of
    /// its front and back.
    /// </summary>
    public class FlipPanel : UserControl
    {
        public static readonly DependencyProperty FrontContentProperty =
            DependencyProperty.Register("FrontContent", typeof(object), typeof(FlipPanel));

        public static readonly DependencyProperty BackContentProperty =
            DependencyProperty.Register("BackContent", typeof(object), typeof(FlipPanel));

        /// <summary>
        /// The callback runs only when the value really changes, not for the default false, so the
        /// side shown at start comes from the presenters' starting Visibility.
        /// </summary>
        public static readonly DependencyProperty IsFlippedProperty =
            DependencyProperty.Register("IsFlipped", typeof(bool), typeof(FlipPanel),
            new FrameworkPropertyMetadata(false, OnIsFlippedChanged));

        /// <summary>
        /// Bubbles after every change of IsFlipped, once the new side is shown.
        /// </summary>
        public static readonly RoutedEvent FlipEvent =
            EventManager.RegisterRoutedEvent("Flip", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FlipPanel));

        private readonly ContentPresenter m_front = new ContentPresenter();
        /// <summary>
        /// Starts collapsed because no callback runs at construction; without this both sides would
        /// draw over each other.
        /// </summary>
        private readonly ContentPresenter m_back = new ContentPresenter { Visibility = Visibility.Collapsed };

        public FlipPanel()
        {
            // Source is the panel itself, so later assignments to FrontContent or BackContent
            // reach the presenters.
            m_front.SetBinding(ContentPresenter.ContentProperty, new Binding("FrontContent") { Source = this });
            m_back.SetBinding(ContentPresenter.ContentProperty, new Binding("BackContent") { Source = this });

            // The template's visual tree is only this circle, so the button shows no content and
            // no pressed or checked look; its state shows only through the side on display.
            FrameworkElementFactory ellipse = new FrameworkElementFactory(typeof(Ellipse));
            ellipse.SetValue(Shape.FillProperty, Brushes.SteelBlue);
            ellipse.SetValue(Shape.StrokeProperty, Brushes.Gray);
            ToggleButton flipButton = new ToggleButton
            {
                Width = 24,
                Height = 24,
                Margin = new Thickness(4),
                ToolTip = "翻转",
                Template = new ControlTemplate(typeof(ToggleButton)) { VisualTree = ellipse }
            };
            flipButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsFlipped") { Source = this, Mode = BindingMode.TwoWay });
            Grid.SetRow(flipButton, 1);

            Grid grid = new Grid();
            // Row 0 takes all the remaining height, and both presenters sit in it because neither
            // sets Grid.Row.
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(m_front);
            grid.Children.Add(m_back);
            grid.Children.Add(flipButton);
            Content = grid;
        }

        public object FrontContent
        {
            get { return GetValue(FrontContentProperty); }
            set { SetValue(FrontContentProperty, value); }
        }

        public object BackContent
        {
            get { return GetValue(BackContentProperty); }
            set { SetValue(BackContentProperty, value); }
        }

        public bool IsFlipped
        {
            get { return (bool)GetValue(IsFlippedProperty); }
            set { SetValue(IsFlippedProperty, value); }
        }

        public event RoutedEventHandler Flip
        {
            add { AddHandler(FlipEvent, value); }
            remove { RemoveHandler(FlipEvent, value); }
        }

        private static void OnIsFlippedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FlipPanel panel = (FlipPanel)d;
            bool flipped = (bool)e.NewValue;
            panel.m_front.Visibility = flipped ? Visibility.Collapsed : Visibility.Visible;
            panel.m_back.Visibility = flipped ? Visibility.Visible : Visibility.Collapsed;
            panel.RaiseEvent(new RoutedEventArgs(FlipEvent));
        }
    }
}
