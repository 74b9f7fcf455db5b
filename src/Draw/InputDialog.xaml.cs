/*
 * Modal prompt editing one string; the constructor preloads and selects the text so typing
 * replaces it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DependencyViewer.Draw
{
    /// <summary>
    /// InputDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog(string text="")
        {
            InitializeComponent();
            _textBox.Text = text;
            _textBox.Focus();
            _textBox.SelectAll();
        }

        public string Text
        {
            get
            {
                return _textBox.Text;
            }
            set
            {
                _textBox.Text = value;
            }
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and makes that call return
        /// true.
        /// </summary>
        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
