/*
 * Dialog for creating or editing the Tag object that serves as its DataContext; radio buttons
 * carrying byte values in their Tag property set the tag's attribute. OK needs a non-empty name.
 * When the name or attribute has changed, OK rejects a name and attribute pair that already exists
 * anywhere in the tag trees under Z_Connection.RootTags.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelvoRo.DataLogical;

namespace PelvoRo.View
{
    public partial class TagView : Window
    {
        private Tag m_tag;
        // Name and attribute as the dialog opened with them; a tag kept unchanged matches itself.
        private readonly string m_oldName;
        private readonly byte? m_oldAttribute;

        public TagView(Tag tag, string action)
        {
            InitializeComponent();
            DataContext = tag;
            m_tag = tag;
            m_oldName = tag.name;
            m_oldAttribute = tag.attribute;
            Title = action;
        }

        private void btnOK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !string.IsNullOrEmpty(txtName.Text);
        }

        /// <summary>
        /// Searches each root's tree depth-first and stops at the first tag whose name and
        /// attribute both equal the given pair; a null attribute matches only tags whose attribute
        /// is also null.
        /// </summary>
        private bool CheckExistence(string vName, byte? vAttribute)
        {
            foreach (Tag rootTag in Z_Connection.RootTags)
            {
                if (CheckChildren4Name(rootTag, vName, vAttribute))
                    return true;
            }
            return false;
        }

        private bool CheckChildren4Name(Tag vTag, string vName, byte? vAttribute)
        {
            if (vTag.name == vName && vTag.attribute == vAttribute)
                return true;

            foreach (Tag child in vTag.Children)
            {
                if (CheckChildren4Name(child, vName, vAttribute))
                    return true;
            }
            return false;
        }

        private void btnOK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The duplicate search runs only after a change. For example, renaming a tag to a name
            // already used with the same attribute keeps the dialog open and refocuses the name
            // box.
            if ((m_tag.name != m_oldName || m_tag.attribute != m_oldAttribute) && CheckExistence(m_tag.name, m_tag.attribute))
            {
                MessageBox.Show("已存在相同属性相同名称的标签，请考虑改用其它称呼或者增加描述或标识！", "标签重复错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                txtName.Focus();
                return;
            }
            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
            // Checking the matching button raises RadioButton_Checked, which writes the same value
            // back to the tag.
            if (m_tag.attribute.HasValue)
            {
                foreach (RadioButton radioButton in gdRadioButtons.Children)
                {
                    if ((byte)radioButton.Tag == m_tag.attribute)
                    {
                        radioButton.IsChecked = true;
                        break;
                    }
                }
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = e.Source as RadioButton;
            if (radioButton == null)
                return;

            // The unboxing cast requires each button's Tag to hold a boxed byte.
            m_tag.attribute = (byte)radioButton.Tag;
        }

        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.SelectionStart = 0;
            textBox.SelectionLength = textBox.Text.Length;
        }
    }
}
