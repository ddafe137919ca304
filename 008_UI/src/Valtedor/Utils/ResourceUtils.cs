using System.Windows;

namespace Valtedor.Utils
{
    public static class ResourceUtils
    {
        /// <summary>A resource of the application (App.xaml) by its key.</summary>
        public static T Get<T>(string key)
        {
            return (T)Application.Current.FindResource(key);
        }
    }
}
