// Stand-in for the cloud service's sign-in dialog: a user name and a password box; OK signs in
// through MXClient and closes the dialog with DialogResult true.
using System.Windows;
using System.Windows.Controls;

namespace WNDMX
{
    public class LoginSetupDlg : Window
    {
        private readonly TextBox _userName = new TextBox();
        private readonly PasswordBox _password = new PasswordBox();

        public LoginSetupDlg()
        {
            Title = "登录云端";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var btnOK = new Button() { Content = "确定", IsDefault = true };
            btnOK.Click += btnOK_Click;
            var panel = new StackPanel() { Margin = new Thickness(12), MinWidth = 220 };
            panel.Children.Add(new TextBlock() { Text = "用户名" });
            panel.Children.Add(_userName);
            panel.Children.Add(new TextBlock() { Text = "密码" });
            panel.Children.Add(_password);
            panel.Children.Add(btnOK);
            Content = panel;
        }

        public MXProxy MXClient { get; set; }

        /// <summary>
        /// Why the dialog is shown: signed in already, or a login is required.
        /// </summary>
        public LoginResult InitReason { get; set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (MXClient.SignIn(_userName.Text, _password.Password) == LoginResult.Sucessed)
                DialogResult = true;
        }
    }
}
