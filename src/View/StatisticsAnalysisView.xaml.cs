/*
 * Code-behind for a statistics panel that, on loading, runs its view model's analysis when the
 * model's LoadOnLogin flag is set.
 */
using System.Windows;
using System.Windows.Controls;
using PelvoRo.ViewModel;

namespace PelvoRo.View
{
    public partial class StatisticsAnalysisView : UserControl
    {
        public StatisticsAnalysisView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF can raise Loaded again when the control re-enters the visual tree, which reruns the
        /// analysis.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UserControl control = sender as UserControl;
            StatisticsViewModel viewModel = control.DataContext as StatisticsViewModel;
            if (viewModel.LoadOnLogin)
            {
                viewModel.StatisticsAndAnalysize();
            }
        }
    }
}
