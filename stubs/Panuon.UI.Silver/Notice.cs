// Stand-in for Panuon.UI.Silver, which the NuGet registry here does not serve (NU1101).
// Only what PelsaRio calls: a short notice that does not block and closes itself after the given
// seconds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Panuon.UI.Silver
{
    public static class Notice
    {
        public static void Show(string message, string title, double seconds, MessageBoxIcon icon)
        {
            string mark = "\u2139";
            switch (icon)
            {
                case MessageBoxIcon.Error   : mark = "\u2716"; break;
                case MessageBoxIcon.Success : mark = "\u2714"; break;
                case MessageBoxIcon.Warning : mark = "\u26A0"; break;
            }
            Window notice = new Window();
            notice.Title = title;
            notice.Content = new TextBlock { Text = mark + " " + message, Margin = new Thickness(20, 10, 20, 10) };
            notice.SizeToContent = SizeToContent.WidthAndHeight;
            notice.ResizeMode = ResizeMode.NoResize;
            notice.WindowStyle = WindowStyle.ToolWindow;
            notice.ShowInTaskbar = false;
            notice.ShowActivated = false;
            notice.Topmost = true;
            notice.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            // Closing stops the timer, so a notice the user closed first is not closed again.
            notice.Closed += (sender, e) => timer.Stop();
            timer.Tick += (sender, e) => notice.Close();
            notice.Show();
            timer.Start();
        }
    }
}
