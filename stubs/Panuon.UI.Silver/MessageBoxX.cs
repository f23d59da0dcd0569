// Stand-in for Panuon.UI.Silver, which the NuGet registry here does not serve (NU1101).
// Only what PelsaRio calls: a modal box over its owner, done by System.Windows.MessageBox, that
// returns the button the user pressed.
using Panuon.UI.Silver.Core;
using System.Windows;

namespace Panuon.UI.Silver
{
    public enum MessageBoxIcon
    {
        Info,
        Error,
        Success,
        Warning
    }

    public static class MessageBoxX
    {
        public static MessageBoxResult Show(string message, string title, Window owner, MessageBoxButton button, MessageBoxXConfigurations configurations = null)
        {
            MessageBoxImage image = MessageBoxImage.None;
            if (configurations != null)
            {
                switch (configurations.MessageBoxIcon)
                {
                    case MessageBoxIcon.Info    : image = MessageBoxImage.Information; break;
                    case MessageBoxIcon.Error   : image = MessageBoxImage.Error      ; break;
                    case MessageBoxIcon.Success : image = MessageBoxImage.Information; break;
                    case MessageBoxIcon.Warning : image = MessageBoxImage.Warning    ; break;
                }
            }
            return MessageBox.Show(owner, message, title, button, image);
        }
    }
}

namespace Panuon.UI.Silver.Core
{
    public class MessageBoxXConfigurations
    {
        public MessageBoxIcon MessageBoxIcon { get; set; }

        // System.Windows.MessageBox always opens centred on its owner, so this is only kept for
        // the callers that set it.
        public WindowStartupLocation WindowStartupLocation { get; set; }
    }
}
