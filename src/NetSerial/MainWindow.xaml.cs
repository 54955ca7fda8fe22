/*
 * Builds the main window in a set order: it makes the Config folder, creates and inits the tunnel
 * list, then binds the window to the tunnels and the login panel to the users. Button handlers
 * pass clicks on to Tunnels or Users, and per-tunnel buttons find their Tunnel through the clicked
 * element's DataContext.
 */
using NetSerial.Managers;
using NetSerial.Models;
using System.IO;
using System.Windows;

namespace NetSerial
{
    public partial class MainWindow : Window
    {
        private readonly Users users = new Users();
        private readonly Tunnels tunnels;

        public MainWindow()
        {
            // Tunnels saves to .\Config\config.nssl and does not make the folder.
            Directory.CreateDirectory("Config");
            tunnels = new Tunnels();
            tunnels.init();

            InitializeComponent();
            DataContext = tunnels;
            LoginPanel.DataContext = users;
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            users.Login(PasswordBox.Password);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no system is selected.
            if (SystemsBox.SelectedItem is CarSystem system)
            {
                tunnels.AddTunnel(new Tunnel { System = system });
            }
        }

        private void RemoveAll_Click(object sender, RoutedEventArgs e)
        {
            tunnels.RemoveAll();
        }

        private void PlayStop_Click(object sender, RoutedEventArgs e)
        {
            tunnels.PlayStopTunnel((Tunnel)((FrameworkElement)sender).DataContext);
        }

        /// <summary>
        /// Delete only marks the tunnel and does not remove it from the list here.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            ((Tunnel)((FrameworkElement)sender).DataContext).ToDelete = true;
        }
    }
}
