/*
 * Holds the bindable data for two kinds of rows: an offer the user can select or deselect, and a
 * download with its status texts and error flag. Both classes keep each value in a private field
 * and raise PropertyChanged with the property's name on every set. A bound view therefore
 * refreshes whenever code assigns a property, even if the new value equals the old one. The two
 * classes share no state, and each instance notifies only its own subscribers.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

namespace BriroNex
{
    public class OfferData : INotifyPropertyChanged
    {
        /// <summary>
        /// Offers start selected, so a new OfferData shows as chosen until IsSelected is set to
        /// false.
        /// </summary>
        private bool _bIsSelected = true;
        /// <summary>
        /// String fields start empty rather than null, so a getter read before any set returns an
        /// empty string.
        /// </summary>
        private string _strGUID = string.Empty;
        private string _strLogoPath = string.Empty;
        private string _strIconPath = string.Empty;
        private string _strTitle = string.Empty;
        private string _strDescription = string.Empty;
        private string _strURL = string.Empty;
        private string _strArgs = string.Empty;
        private InstallType _eInstall;

        /// <summary>
        /// Each setter passes its own property name as a literal; a name that differed from the
        /// property would leave bound controls showing the old value.
        /// </summary>
        public bool IsSelected { get { return _bIsSelected; } set { _bIsSelected = value; NotifyPropertyChanged("IsSelected"); } }
        public string GUID { get { return _strGUID; } set { _strGUID = value; NotifyPropertyChanged("GUID"); } }
        public string Logo { get { return _strLogoPath; } set { _strLogoPath = value; NotifyPropertyChanged("Logo"); } }
        public string Icon { get { return _strIconPath; } set { _strIconPath = value; NotifyPropertyChanged("Icon"); } }
        public string Title { get { return _strTitle; } set { _strTitle = value; NotifyPropertyChanged("Title"); } }
        public string Description { get { return _strDescription; } set { _strDescription = value; NotifyPropertyChanged("Description"); } }
        public string URL { get { return _strURL; } set { _strURL = value; NotifyPropertyChanged("URL"); } }
        public string Args { get { return _strArgs; } set { _strArgs = value; NotifyPropertyChanged("Args"); } }
        public InstallType Install { get { return _eInstall; } set { _eInstall = value; NotifyPropertyChanged("Install"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name. When no handler is attached, the null check
        /// skips the call, so setting a property on an unbound instance only stores the value.
        /// </summary>
        private void NotifyPropertyChanged(String strInfo)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strInfo));
            }
        }
    }

    public class DownloadData : INotifyPropertyChanged
    {
        /// <summary>
        /// A download starts with no error flagged and with empty status texts until code assigns
        /// them.
        /// </summary>
        private bool _bIsDownloadError = false;
        private string _strGUID = string.Empty;
        private string _strStatus = string.Empty;
        private string _strStatus2 = string.Empty;
        private string _strIcon = string.Empty;
        private string _strURL = string.Empty;
        private string _strIntallerPath = string.Empty;
        private string _strArgs = string.Empty;
        private InstallType _eInstall;

        public bool IsDownloadError { get { return _bIsDownloadError; } set { _bIsDownloadError = value; NotifyPropertyChanged("IsDownloadError"); } }
        public string GUID { get { return _strGUID; } set { _strGUID = value; NotifyPropertyChanged("GUID"); } }
        public string Status { get { return _strStatus; } set { _strStatus = value; NotifyPropertyChanged("Status"); } }
        public string Status2 { get { return _strStatus2; } set { _strStatus2 = value; NotifyPropertyChanged("Status2"); } }
        public string Icon { get { return _strIcon; } set { _strIcon = value; NotifyPropertyChanged("Icon"); } }
        public string URL { get { return _strURL; } set { _strURL = value; NotifyPropertyChanged("URL"); } }
        /// <summary>
        /// The notified name is spelled exactly like the property, IntallerPath, and bindings must
        /// use that same spelling.
        /// </summary>
        public string IntallerPath { get { return _strIntallerPath; } set { _strIntallerPath = value; NotifyPropertyChanged("IntallerPath"); } }
        public string Args { get { return _strArgs; } set { _strArgs = value; NotifyPropertyChanged("Args"); } }
        public InstallType Install { get { return _eInstall; } set { _eInstall = value; NotifyPropertyChanged("Install"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Works like the OfferData notifier: the event fires only when at least one handler is
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String strInfo)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strInfo));
            }
        }
    }
}
