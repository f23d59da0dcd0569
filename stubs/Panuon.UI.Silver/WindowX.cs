// Stand-in for Panuon.UI.Silver, which the NuGet registry here does not serve (NU1101).
// Only what PelsaRio calls: WindowX is the base class of its windows, and a plain Window is enough.
using System.Windows;

namespace Panuon.UI.Silver
{
    public class WindowX : Window
    {
    }
}
