using System.Windows;

namespace DirectoryAutoBackUp
{
    public partial class App : Application
    {
    }
}
