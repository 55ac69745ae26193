using System;
using System.Windows;
using System.Windows.Media;

namespace Umbra
{
    public partial class MainWindow : Window
    {
        public Brush errorColor          = Brushes.Red;
        public int   defaultAdapterIndex = 0;

        public MainWindow()
        {
            InitializeComponent();
        }

        public void DisplayMessage(string message)
        {
            LogHolder.AppendText(message + Environment.NewLine);
            LogHolder.ScrollToEnd();
        }
    }
}
