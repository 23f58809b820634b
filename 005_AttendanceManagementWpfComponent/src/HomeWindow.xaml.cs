/*
 * Window that shows one string, passed to its constructor, in HomeTextBlock once the XAML
 * components are loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>
    /// HomeWindow component.
    /// </summary>
    public partial class HomeWindow : Window
    {
        public HomeWindow(string textToDisplay)
        {
            InitializeComponent();
            this.HomeTextBlock.Text = textToDisplay;
        }
    }
}
