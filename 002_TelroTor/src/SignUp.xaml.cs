/*
 * Shows the sign-up page and, once its components are created, points the valtedor_pricing element
 * at a fixed pricing web page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelroTor
{
    /// <summary>
    /// Interaction logic for SignUp.xaml
    /// </summary>
    public partial class SignUp : Page
    {
        public SignUp()
        {
            InitializeComponent();
            valtedor_pricing.Source = new Uri("https://www.parental-filter.example/pricing");
        }
    }
}
