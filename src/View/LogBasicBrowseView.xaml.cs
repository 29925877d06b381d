/*
 * Declares the steps of reading aloud and the text-reading view, whose static constructor creates
 * three routed UI commands, for reading, pausing and stopping, each with one keyboard gesture. The
 * commands are static so they can be referred to from outside the view; this view neither executes
 * them nor decides whether they can run.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PelvoRo.View
{
    /// <summary>
    /// The step of reading a log aloud: its date, title and content, then the closing words.
    /// </summary>
    public enum ReadingState
    {
        date,
        title,
        content,
        end
    }

    /// <summary>
    /// Reading mode of a log's text; MainView handles the reading commands.
    /// </summary>
    public partial class LogBasicBrowseView : UserControl
    {
        public static RoutedUICommand ReadAloudCommand { get; private set; }
        public static RoutedUICommand PauseReadCommand { get; private set; }
        public static RoutedUICommand StopReadCommand { get; private set; }

        /// <summary>
        /// Runs once, before the first instance is made or any command is read.
        /// </summary>
        static LogBasicBrowseView()
        {
            InputGestureCollection readAloudCommandKeys = new InputGestureCollection();
            // The third argument is only the text shown for the gesture, such as in a menu item;
            // the key and modifier decide what must be pressed.
            readAloudCommandKeys.Add(new KeyGesture(Key.R, ModifierKeys.Control, "Ctrl + R"));
            ReadAloudCommand = new RoutedUICommand("Read Aloud", "ReadAloudCommand", typeof(LogBasicBrowseView), readAloudCommandKeys);

            InputGestureCollection pauseReadCommandKeys = new InputGestureCollection();
            pauseReadCommandKeys.Add(new KeyGesture(Key.E, ModifierKeys.Control, "Ctrl + E"));
            PauseReadCommand = new RoutedUICommand("Pause Read", "PauseReadCommand", typeof(LogBasicBrowseView), pauseReadCommandKeys);

            InputGestureCollection stopReadCommandKeys = new InputGestureCollection();
            stopReadCommandKeys.Add(new KeyGesture(Key.T, ModifierKeys.Control, "Ctrl + T"));
            StopReadCommand = new RoutedUICommand("Stop Read", "StopReadCommand", typeof(LogBasicBrowseView), stopReadCommandKeys);
        }

        public LogBasicBrowseView()
        {
            InitializeComponent();
        }
    }
}
