/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace PelvoRo.View
{
    public partial class TagSurveyView : UserControl
    {
        public TagSurveyView()
        {
            InitializeComponent();
        }
    }
}
