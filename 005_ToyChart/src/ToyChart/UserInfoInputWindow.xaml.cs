using System.Windows;

namespace ToyChart
{
    /// <summary>
    /// Asks the user for the e-mail address the registration is made with.
    /// </summary>
    public partial class UserInfoInputWindow : Window
    {
        public UserInfoInputWindow()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
