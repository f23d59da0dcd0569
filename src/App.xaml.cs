using System.Windows;

namespace PelsaRio {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application {
    }
}
