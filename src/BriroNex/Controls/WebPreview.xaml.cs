using System;
using System.Windows.Controls;

namespace BriroNex.Controls
{
    /// <summary>
    /// Shows a web page, such as the banner, inside the window.
    /// </summary>
    public partial class WebPreview : UserControl
    {
        public WebPreview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Navigate the browser to the given URL.
        /// </summary>
        /// <param name="strURL">Address of the page to show.</param>
        public void NaviateURL(string strURL)
        {
            _Browser.Navigate(new Uri(strURL));
        }
    }
}
