/*
 * An about dialog that sizes itself to its content, closes when Escape is released, and opens
 * fixed web and mail addresses through the shell when its click handlers fire. Images in it go
 * fully opaque while the pointer is over them and drop to 0.6 opacity when it leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DependencyViewer
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            // Set after InitializeComponent, so this value replaces any size mode given in the
            // markup.
            SizeToContent = SizeToContent.WidthAndHeight;
            // Escape is checked on key release, so the window closes when the key is let go rather
            // than when it is pressed.
            this.KeyUp += AboutWindowKeyUp;
        }

        void AboutWindowKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        private void GoURL(string url)
        {
            try
            {
                // Process.Start hands the string to the shell, so a web address opens in the
                // default browser and a mailto address in the default mail client.
                System.Diagnostics.Process.Start(url);
            }
            catch
            {
                // Any launch failure is swallowed, so a click whose address nothing can open
                // simply does nothing.
                return;
            }
        }

        /// <summary>
        /// Each Go handler passes one fixed address to GoURL and ignores its event arguments.
        /// </summary>
        private void GoNLP(object sender, RoutedEventArgs e)
        {
            GoURL("http://lab.university.example");
        }

        private void GoCS(object sender, RoutedEventArgs e)
        {
            GoURL("http://cs.university.example");
        }

        private void GoBRANENEX(object sender, RoutedEventArgs e)
        {
            GoURL("http://www.university.example");
        }

        private void GoMore(object sender, RoutedEventArgs e)
        {
            GoURL("http://lab.university.example/tools/DependencyViewer.html");
        }

        private void GoEmail(object sender, RoutedEventArgs e)
        {
            GoURL("mailto:author@lab.university.example");
        }

        private void ImageMouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is cast with as, so these handlers do nothing when attached to an element
            // other than an Image.
            Image i = sender as Image;
            if (i == null) return;
            i.Opacity = 1;
        }

        private void ImageMouseLeave(object sender, MouseEventArgs e)
        {
            Image i = sender as Image;
            if (i == null) return;
            i.Opacity = 0.6;
        }
    }
}
