namespace BriroNex
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;

    using BriroNex.Dialogs;
    using BriroNex.Resources;
    using BriroNex.Utils;

    /// <summary>
    /// Main window of this application
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Indicates whether the zoom-out completion handler is registered.
        /// </summary>
        private bool _bIsSelectZoomOutAdded = false;

        /// <summary>
        /// Worker thread for downloading offers/installers, using a separate thread to avoid blocking the UI.
        /// </summary>
        private Thread _WorkerThread = null;

        /// <summary>
        /// Timer for checking the Internet connection.
        /// </summary>
        private DispatcherTimer _tmrNetCheck = new DispatcherTimer();

        /// <summary>
        /// Timer for installing the offers.
        /// </summary>
        private DispatcherTimer _tmrInstall = new DispatcherTimer();

        /// <summary>
        /// Hash containing all offers grouped by language ID.
        /// </summary>
        private Dictionary<int, List<OfferData>> _mapOffers = new Dictionary<int, List<OfferData>>();

        /// <summary>
        /// List containing all selected download offers.
        /// </summary>
        private List<OfferData> _lstOffers = new List<OfferData>();

        /// <summary>
        /// List containing all downloads.
        /// </summary>
        private List<DownloadData> _lstDownloads = new List<DownloadData>();

        /// <summary>
        /// ListView item source for show downloads in details.
        /// </summary>
        private ObservableCollection<DownloadData> _DownloadSource =
            new ObservableCollection<DownloadData>();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the UI and register events.
        /// </summary>
        private void _MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Creates and starts the Worker thread for downloading offers.
            _WorkerThread = new Thread(new ThreadStart(DownloadOffers));
            _WorkerThread.Start();

            // Start a timer to check the network connection
            _tmrNetCheck.Tick += _tmrNetCheck_Tick;
            _tmrNetCheck.Interval = TimeSpan.FromMilliseconds(100);
            _tmrNetCheck.Start();

            // Initializes other worker timer to install the offers.
            _tmrInstall.Tick += _tmrInstall_Tick;
            _tmrInstall.Interval = TimeSpan.FromMilliseconds(250);

            if (Properties.Settings.Default.user_lcid > 0)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Properties.Settings.Default.user_lcid);
            }

            // Prepare the banner url
            string strBannerUrl = Properties.Settings.Default.banner_url;
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            if (ci.TwoLetterISOLanguageName.Equals("zh", StringComparison.CurrentCultureIgnoreCase))
            {
                strBannerUrl += ci.Name + ".htm";
            }
            else
            {
                strBannerUrl += ci.TwoLetterISOLanguageName + ".htm";
            } //if

            // Navigate the WebBrowser to the desired URL
            _WebBanner.NaviateURL(strBannerUrl);

            // Init the language list
            foreach (ComboBoxItem cbi in _cmbSelectedLang.Items)
            {
                int nLCID = Convert.ToInt32(cbi.Tag);
                CultureInfo cbiCi = new CultureInfo(nLCID);
                char[] chars = cbiCi.NativeName.ToCharArray();
                chars[0] = char.ToUpper(chars[0]);
                cbi.Content = new string(chars);

                if (nLCID == Thread.CurrentThread.CurrentUICulture.LCID)
                {
                    _cmbSelectedLang.SelectedItem = cbi;
                } //if
            } //foreach

            // Select the default language (first)
            if (_cmbSelectedLang.SelectedIndex == -1)
            {
                _cmbSelectedLang.SelectedIndex = 0;
            } //if

            // Sort the languages
            SortDescription sd = new SortDescription("Content", ListSortDirection.Ascending);
            _cmbSelectedLang.Items.SortDescriptions.Add(sd);

            if (Properties.Settings.Default.user_lcid > 0)
            {
                _EulaGrid.Visibility = Visibility.Hidden;
                _SelectGrid.Visibility = Visibility.Visible;
                RoutedEventArgs new_e = new RoutedEventArgs(Button.ClickEvent, _btnAccept);
                _btnAccept.RaiseEvent(new_e);
            } //if
        }

        private void _cmbSelectedLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switch to the selected language
            ComboBoxItem cbi = (ComboBoxItem)_cmbSelectedLang.SelectedItem;
            int nLCID = Convert.ToInt32(cbi.Tag);
            LoadLang(nLCID);
        }

        private void _btnAccept_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.user_lcid = Thread.CurrentThread.CurrentUICulture.LCID;
            Properties.Settings.Default.Save();
            if (_WorkerThread.IsAlive)
            {
                WaitDlg dlg = new WaitDlg(_WorkerThread);
                dlg.Owner = this;
                dlg.ShowDialog();
            } //if

            ComboBoxItem cbi = (ComboBoxItem)_cmbSelectedLang.SelectedItem;
            int nLCID = Convert.ToInt32(cbi.Tag);
            if (!_mapOffers.ContainsKey(nLCID))
            {
                CultureInfo ciCur = new CultureInfo(nLCID);
                foreach (int nKeyLCID in _mapOffers.Keys)
                {
                    CultureInfo ci = new CultureInfo(nKeyLCID);
                    // Found match language
                    if (ci.TwoLetterISOLanguageName == ciCur.TwoLetterISOLanguageName)
                    {
                        nLCID = nKeyLCID;
                        break;
                    } //if
                } //foreach
            } //if

            // Ask the user to switch to English
            if (!_mapOffers.ContainsKey(nLCID) && _mapOffers.ContainsKey(1033) &&
                MessageBoxResult.Yes == MessageBox.Show(UIStrings.str_err_nolangoffers, Title,
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
            {
                nLCID = 1033;
            } //if

            try
            {
                // Fetch the 1st 5 offers which owns the language user selected only
                for (int i = 0; i < _mapOffers[nLCID].Count; i++)
                {
                    // 5 offers in total only
                    if (i >= 5)
                    {
                        break;
                    } //if

                    _lstOffers.Add(_mapOffers[nLCID][i]);
                } //for
            }
            catch
            {
            } //try

            if (_lstOffers.Count > 0)
            {           
                switch (_lstOffers.Count)
                {
                    case 5:
                    _Offer4.DataContext = _lstOffers[4];
                    goto case 4;
                
                    case 4:
                    _Offer3.DataContext = _lstOffers[3];
                    goto case 3;

                    case 3:
                    _Offer2.DataContext = _lstOffers[2];
                    goto case 2;

                    case 2:
                    _Offer1.DataContext = _lstOffers[1];
                    goto case 1;

                    case 1:
                    _Offer0.DataContext = _lstOffers[0];
                    break;
                }//switch

                // Hide useless offers
                switch (_lstOffers.Count)
                {
                    case 1:
                    _Offer1.Visibility = Visibility.Hidden;
                    goto case 2;

                    case 2:
                    _Offer2.Visibility = Visibility.Hidden;
                    goto case 3;

                    case 3:
                    _Offer3.Visibility = Visibility.Hidden;
                    goto case 4;

                    case 4:
                    _Offer4.Visibility = Visibility.Hidden;
                    break;
                } //switch

                for (int i = 0; i < _lstOffers.Count; i++)
                {
                    Image img = new Image();
                    img.Margin = new Thickness(0, 0, 7, 0);
                    img.Source = File.Exists(_lstOffers[i].Icon) ? new BitmapImage(new Uri(_lstOffers[i].Icon)) : null;
                    img.Tag = i;
                    _wrapDownload.Children.Add(img);

                    // Bind the property changed event
                    _lstOffers[i].PropertyChanged += OfferData_PropertyChanged;
                } //for

            if (_SelectGrid.Visibility != Visibility.Visible)
            {
                Storyboard sb = (Storyboard)_EulaGrid.TryFindResource("ZoomOut");
                if (sb != null)
                {
                    sb.Completed += EulaZoomOut_Completed;
                    sb.Begin(_EulaGrid);
                }//if
            } //if
        }
        else
        {
            MessageBox.Show(UIStrings.str_nooffers, Title,
            MessageBoxButton.OK, MessageBoxImage.Error);
            Application.Current.Shutdown();
        } //if
    }

        private void EulaZoomOut_Completed(object sender, EventArgs e)
        {
            _EulaGrid.Visibility = Visibility.Hidden;
            _SelectGrid.Visibility = Visibility.Visible;
        }

        private void _btnGo_Click(object sender, RoutedEventArgs e)
        {
            _lstDownloads.Clear();
            _DownloadSource.Clear();
            _DownloadData.ItemsSource = _DownloadSource;
            bool bStartFirst = true;
            foreach (OfferData offer in _lstOffers)
            {
                if (offer.IsSelected)
                {
                    DownloadData dd = new DownloadData();
                    if (bStartFirst)
                    {
                        dd.Status = UIStrings.str_downloadstart;
                        bStartFirst = false;
                    }
                    else
                    {
                        dd.Status = UIStrings.str_downloadwait;
                    } //if
                    dd.Icon = offer.Icon;
                    dd.GUID = offer.GUID;
                    dd.URL = offer.URL;
                    dd.Install = offer.Install;
                    dd.Args = offer.Args;
                    _DownloadSource.Add(dd);
                    _lstDownloads.Add(dd);
                } //if
            } //foreach

            if (_DownloadData.Items.Count > 0)
            {
                _DownloadData.SelectedIndex = 0;
                Storyboard sb = (Storyboard)_SelectGrid.TryFindResource("ZoomOut");
                if (sb != null)
                {
                    if (!_bIsSelectZoomOutAdded)
                    {
                        sb.Completed += SelectZoomOut_Completed;
                        _bIsSelectZoomOutAdded = true;
                    }
                    sb.Begin(_SelectGrid);
                } //if
            }
            else
            {
                MessageBox.Show(UIStrings.str_err_noselection, Title,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            } //if
        }

        /// <summary>
        /// Wait a specific amount of time before switching the view, 
        /// if the worker thread(fetching offers) is not completed.
        /// </summary>
        private void SelectZoomOut_Completed(object sender, EventArgs e)
        {
            _SelectGrid.Visibility = Visibility.Hidden;
            _DownloadGrid.Visibility = Visibility.Visible;
            this.Cursor = Cursors.Wait;
            while (_WorkerThread.IsAlive)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                    new SendOrPostCallback(
                      delegate(object arg)
                      {
                          DispatcherFrame f = arg as DispatcherFrame;
                          f.Continue = false;
                      }), frame);
                Dispatcher.PushFrame(frame);
            } //while
            this.Cursor = Cursors.Arrow;

            _WorkerThread = new Thread(new ThreadStart(DownloadInstallers));
            _WorkerThread.Start();
        }

        /// <summary>
        /// Wait a specific amount of time before showing the main window.
        /// </summary>
        private void _tmrNetCheck_Tick(object sender, EventArgs e)
        {
            _tmrNetCheck.Stop();
            if (IsGuestAcct())
            {
                // Show warning and shutdown anyway
                MessageBox.Show(UIStrings.str_err_guestacct, Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
            else
            {
                // Ensure network is opened.
                bool bConnected = false;
                AssemblyName name = AssemblyName.GetAssemblyName(
                    Assembly.GetAssembly(this.GetType()).Location);
                string strUrl = Properties.Settings.Default.upgrade_url + "?version=" + name.Version.ToString();
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
                    request.KeepAlive = false;
                    using (WebResponse response = request.GetResponse())
                    {
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            XmlReader xml = XmlReader.Create(sr);
                            sr.Close();
                        } //using
                        response.Close();
                        bConnected = true;
                    } //using
                }
                catch
                {
                }
                if (!bConnected)
                {
                    MessageBox.Show(UIStrings.str_err_network, Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                } //if
            } //if
        }

        /// <summary>
        /// Wait a specific amount of time for installing the offers.
        /// </summary>
        private void _tmrInstall_Tick(object sender, EventArgs e)
        {
            _tmrInstall.IsEnabled = false;
            _WorkerThread = new Thread(new ThreadStart(InstallOffers));
            _WorkerThread.Start();
        }

        private void _btnRegister_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://kb.vendor.example/app/utils/login_form/redirect/account%252Fprodreg%252Falist");
        }

        private void _btnFinished_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _tmrInstall.IsEnabled = false;
            _WorkerThread.Abort();
            _DownloadGrid.Visibility = Visibility.Hidden;
            _SelectGrid.Visibility = Visibility.Visible;
        }

        private void _tblkUpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            bool bNoUpdate = false;
            AssemblyName name = AssemblyName.GetAssemblyName(
                Assembly.GetAssembly(this.GetType()).Location);
            string strUrl = Properties.Settings.Default.upgrade_url + "?version=" + name.Version.ToString();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
                request.KeepAlive = false;
                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        XmlReader xml = XmlReader.Create(sr);
                        string strVer = String.Empty;
                        string strLink = String.Empty;
                        while (xml.Read())
                        {
                            // Need the upgrade?
                            if (xml.Name.Equals("version", StringComparison.CurrentCultureIgnoreCase))
                            {
                                strVer = xml.ReadElementContentAsString();
                            }
                            else if (xml.Name.Equals("link", StringComparison.CurrentCultureIgnoreCase))
                            {
                                strLink = xml.ReadElementContentAsString();
                            } //if
                        } //while

                        if (!String.IsNullOrEmpty(strVer) && !String.IsNullOrEmpty(strLink))
                        {
                            SimpleAES aes = new SimpleAES();
                            if (new Version(aes.DecryptString(strVer)) > name.Version)
                            {
                                bNoUpdate = true;
                                if (MessageBoxResult.Yes == MessageBox.Show(UIStrings.str_updateavailable, Title,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                                {
                                    UpgradeDlg dlg = new UpgradeDlg(aes.DecryptString(strLink));
                                    dlg.Owner = this;
                                    if (dlg.ShowDialog() == true)
                                    {
                                        string strScriptPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                                        strScriptPath = Path.Combine(strScriptPath, "updater\\updater.exe");
                                        Process.Start(strScriptPath, Thread.CurrentThread.CurrentUICulture.LCID.ToString());
                                        Application.Current.Shutdown();
                                    } //if
                                } //if
                            } //if
                        } //if
                        sr.Close();
                    } //using
                    response.Close();
                } //using
            }
            catch
            {
                bNoUpdate = true;
                MessageBox.Show(UIStrings.str_err_connection, Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (!bNoUpdate)
            {
                MessageBox.Show(UIStrings.str_noupdate, Title,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            } //if
        }

        private void _wrapDownload_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            for (int i = 0; i < _wrapDownload.Children.Count; i++)
            {
                Image img = (Image)_wrapDownload.Children[i];
                if (null != img.InputHitTest(e.GetPosition(img)))
                {
                    int nInx = (int)img.Tag;
                    _lstOffers[nInx].IsSelected = false;
                    _wrapDownload.Children.Remove(img);
                    break;
                } //if
            } //for
        }

        private void OfferData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals("IsSelected", StringComparison.CurrentCultureIgnoreCase))
            {
                for (int i = 0; i < _lstOffers.Count; i++)
                {
                    if (sender == _lstOffers[i])
                    {
                        if (_lstOffers[i].IsSelected)
                        {
                            // Insert the selected icon into the banner
                            Image img = new Image();
                            img.Margin = new Thickness(0, 0, 7, 0);
                            img.Source = File.Exists(_lstOffers[i].Icon) ? new BitmapImage(new Uri(_lstOffers[i].Icon)) : null;
                            img.Tag = i;
                            _wrapDownload.Children.Add(img);
                        }
                        else
                        {
                            // Remove the unselected icon from the banner
                            for (int j = 0; j < _wrapDownload.Children.Count; j++)
                            {
                                Image img = (Image)_wrapDownload.Children[j];
                                int nInx = (int)img.Tag;
                                if (nInx == i)
                                {
                                    _wrapDownload.Children.Remove(img);
                                    break;
                                } //if
                            } //for
                        } //if
                        break;
                    } //if
                } //for
            } //if
        }

        /// <summary>
        /// Create a brand new directory for downloading the icons/logos and offers.
        /// Download the offers, parse them and store the data according to the language.
        /// </summary>
        private void DownloadOffers()
        {
            string strAppData = Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData);
            strAppData = Path.Combine(strAppData, "BriroNex");

            // Read previous cacheid
            string strCacheId = String.Empty;
            string strPath = Path.Combine(strAppData, "cache.dat");
            try
            {
                using (TextReader tr = new StreamReader(strPath))
                {
                    strCacheId = tr.ReadLine();
                    tr.Close();
                } //using
            }
            catch
            {
            } //try

            // bIsDirty -> Flag to indicate whether the directory is dirty
            bool bIsDirty = false;

            // Prepare the previous offers in the local directory.
            // Contruct the temporary offer hash, which is for the temporary storage purpose.
            Dictionary<int, List<OfferData>> mapTempOffers = new Dictionary<int, List<OfferData>>();
            try
            {
                DirectoryInfo di = new DirectoryInfo(strAppData);
                DirectoryInfo[] diSub = di.GetDirectories();
                foreach (DirectoryInfo diInner in diSub)
                {
                    int nLCID = 0;
                    OfferData offerData = new OfferData();
                    offerData.GUID = diInner.Name;
                    offerData.Logo = Path.Combine(diInner.FullName, "logo.png");
                    offerData.Icon = Path.Combine(diInner.FullName, "icon.png");
                    using (TextReader tr = new StreamReader(Path.Combine(diInner.FullName, "cache.dat")))
                    {
                        nLCID = Convert.ToInt32(tr.ReadLine());
                        offerData.URL = tr.ReadLine();
                        offerData.Install = tr.ReadLine() == "EXE" ? InstallType.Exe : InstallType.Msi;
                        offerData.Args = tr.ReadLine();
                        offerData.Title = tr.ReadLine();
                        offerData.Description = tr.ReadLine();
                        tr.Close();
                    } //using
                    if (!mapTempOffers.ContainsKey(nLCID))
                    {
                        mapTempOffers[nLCID] = new List<OfferData>();
                    } //if

                    mapTempOffers[nLCID].Add(offerData);
                    bIsDirty = true;
                } //foreach
            } 
            catch
            {
            } //try

            string strFetchUrl = Properties.Settings.Default.offer_url + "?cacheid=" + strCacheId;
            try
            {
                // Send the GET request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strFetchUrl);
                request.KeepAlive = false;
                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        XmlReader xml = XmlReader.Create(sr);
                        while (xml.Read())
                        {
                            if (xml.Name.Equals("responsecacheid", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Store the latest cacheid
                                strCacheId = xml.ReadElementContentAsString();
                            }
                            else if (xml.Name.Equals("offer", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Clean-up the mess
                                if (bIsDirty)
                                {
                                    mapTempOffers.Clear();
                                    DeleteFolder(strAppData);
                                    bIsDirty = false;
                                } //if

                                // Item visitors
                                int nLCID = 0;
                                string strPathNode = String.Empty;
                                OfferData offerDataNode = new OfferData();
                                XmlReader xmlSub = xml.ReadSubtree();
                                while (xmlSub.Read())
                                {
                                    // Save all data to the respective directory
                                    if (xmlSub.Name.Equals("offer_id_guid", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        offerDataNode.GUID = xmlSub.ReadElementContentAsString();
                                        strPathNode = Path.Combine(strAppData, offerDataNode.GUID);
                                        Directory.CreateDirectory(strPathNode);
                                    }
                                    #region Download images
                                    else if (xmlSub.Name.Equals("language_id", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        nLCID = xmlSub.ReadElementContentAsInt();
                                        WriteOfferCache(strPathNode, nLCID.ToString());
                                    }
                                    else if (xmlSub.Name.Equals("thumb_small", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        string strDest = Path.Combine(strPathNode, "icon.png");
                                        DownloadImage(strDest, xmlSub.ReadElementContentAsString());
                                        offerDataNode.Icon = strDest;
                                    }
                                    else if (xmlSub.Name.Equals("thumb_big", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        string strDest = Path.Combine(strPathNode, "logo.png");
                                        DownloadImage(strDest, xmlSub.ReadElementContentAsString());
                                        offerDataNode.Logo = strDest;
                                    }
                                    #endregion
                                    else if (xmlSub.Name.Equals("prod_dl_link", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        offerDataNode.URL = xmlSub.ReadElementContentAsString();
                                        WriteOfferCache(strPathNode, offerDataNode.URL);
                                    }
                                    else if (xmlSub.Name.Equals("prod_dl_type", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        string strType = xmlSub.ReadElementContentAsString();
                                        offerDataNode.Install = strType == "EXE" ? InstallType.Exe : InstallType.Msi;
                                        WriteOfferCache(strPathNode, strType);
                                    }
                                    else if (xmlSub.Name.Equals("prod_dl_parameters", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        offerDataNode.Args = xmlSub.ReadElementContentAsString();
                                        byte[] data = Convert.FromBase64String(offerDataNode.Args);
                                        offerDataNode.Args = Encoding.UTF8.GetString(data);
                                        WriteOfferCache(strPathNode, offerDataNode.Args);
                                    }
                                    else if (xmlSub.Name.Equals("title", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        offerDataNode.Title = xmlSub.ReadElementContentAsString();
                                        WriteOfferCache(strPathNode, offerDataNode.Title);
                                    }
                                    else if (xmlSub.Name.Equals("description", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        offerDataNode.Description = xmlSub.ReadElementContentAsString();
                                        WriteOfferCache(strPathNode, offerDataNode.Description);
                                    } //if
                                } //while

                                // Place all data into respective hash
                                if (!mapTempOffers.ContainsKey(nLCID))
                                {
                                    mapTempOffers[nLCID] = new List<OfferData>();
                                } //if
                                mapTempOffers[nLCID].Add(offerDataNode);
                            } //if
                        } //while
                        sr.Close();
                    } //using
                    response.Close();
                } //using

                // Write the latest cacheid
                using (TextWriter tw = new StreamWriter(strPath))
                {
                    tw.WriteLine(strCacheId);
                    tw.Close();
                } //using
            }
            catch
            {
            } //try

            // Prepare individual offer hash to randomize the order without affecting
            // overall order with some languages.
            foreach (int nLCID in mapTempOffers.Keys)
            {
                List<OfferData> lstOfferData = new List<OfferData>();
                Random rand = new Random();
                while (mapTempOffers[nLCID].Count > 0)
                {
                    int nIndex = rand.Next(0, mapTempOffers[nLCID].Count);
                    lstOfferData.Add(mapTempOffers[nLCID][nIndex]);
                    mapTempOffers[nLCID].RemoveAt(nIndex);
                } //while
                _mapOffers[nLCID] = lstOfferData;
            } //foreach
        }

        private void DownloadInstallers()
        {
            for(int i = 0; i < _lstDownloads.Count; i++)
            {
                if (Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Aborted)
                {
                    return;
                } //if

                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_lstDownloads[i].URL);
                    request.KeepAlive = false;
                    using (WebResponse response = request.GetResponse())
                    {
                        if (response.ContentLength > 0)
                        {
                            _lstDownloads[i].IntallerPath = Environment.GetFolderPath(
                            Environment.SpecialFolder.CommonApplicationData);
                            _lstDownloads[i].IntallerPath = Path.Combine(_lstDownloads[i].IntallerPath, "BriroNex");
                            _lstDownloads[i].IntallerPath = Path.Combine(_lstDownloads[i].IntallerPath, _lstDownloads[i].GUID);
                            switch (_lstDownloads[i].Install)
                            {
                                case InstallType.Exe:
                                _lstDownloads[i].IntallerPath = Path.Combine(_lstDownloads[i].IntallerPath, "setup.exe");
                                break;

                                case InstallType.Msi:
                                _lstDownloads[i].IntallerPath = Path.Combine(_lstDownloads[i].IntallerPath, "setup.msi");
                                break;
                            } //switch

                            FileInfo fi = new FileInfo(_lstDownloads[i].IntallerPath);
                            if (!fi.Exists || fi.Length != response.ContentLength)
                            {
                                using (WebClient wc = new WebClient())
                                {
                                    using (Stream input = wc.OpenRead(_lstDownloads[i].URL))
                                    {
                                        using (Stream output = new FileStream(_lstDownloads[i].IntallerPath, FileMode.Create, FileAccess.Write))
                                        {
                                            int nSize = 0;
                                            byte[] buff = new byte[2048];
                                            while ((nSize = input.Read(buff, 0, buff.Length)) > 0)
                                            {
                                                // Avoid the endless download for that closed thread.
                                                if (Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Aborted)
                                                {
                                                    break;
                                                } //if
                                                output.Write(buff, 0, nSize);
                                                DownloadProgress(i, output.Length, response.ContentLength);
                                            } //while
                                            output.Close();
                                        } //using
                                        input.Close();
                                    } //using
                                } //using
                            }
                            else
                            {
                                DownloadProgress(i, fi.Length, response.ContentLength);
                            } //if
                        }
                        else
                        {
                            DownloadProgress(i, 0, -1);
                        } //if
                        response.Close();
                    } //using
                }
                catch
                {
                    DownloadProgress(i, -1, 0);
                } //try
            } //for
        }

        /// <summary>
        /// Invoke the installer one by one.
        /// </summary>
        private void InstallOffers()
        {
            for (int i = 0; i < _lstDownloads.Count; i++)
            {
                if (Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Aborted)
                {
                    break;
                } //if

                if (!_lstDownloads[i].IsDownloadError)
                {
                    // Invoke the start event 1st before ignoring the failed downloads.
                    _MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, 
                        new ThreadStart(delegate 
                        { _DownloadData.SelectedIndex = i; 
                          _DownloadSource[i].Status = UIStrings.str_installprogress; }));

                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.WorkingDirectory = Path.GetDirectoryName(_lstDownloads[i].IntallerPath);
                    switch (_lstDownloads[i].Install)
                    {
                        case InstallType.Exe:
                        psi.FileName = _lstDownloads[i].IntallerPath;
                        psi.Arguments = _lstDownloads[i].Args;
                        break;

                        case InstallType.Msi:
                        psi.FileName = "msiexec.exe";
                        psi.Arguments = "/qn /i " + Path.GetFileName(_lstDownloads[i].IntallerPath);
                        break;
                    } //switch

                    // Start install the offers and wait for the install to complete
                    try
                    {
                        Process install = Process.Start(psi);
                        install.WaitForExit();
                    }
                    catch (Win32Exception)
                    {
                        // The installer could not be started (e.g. the elevation prompt was declined)
                        _MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new ThreadStart(delegate { _DownloadSource[i].IsDownloadError = true; }));
                        continue;
                    } //try

                    // Invoke the complete event if the install is completed
                    _MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new ThreadStart(delegate
                        { _DownloadSource[i].Status = UIStrings.str_installcomplete; }));
                } //if
            } //for

            _MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            { _btnFinished.IsEnabled = true; _btnCancel.Visibility = Visibility.Hidden; 
              _finishCheck.Visibility = Visibility.Visible; _DownloadData.SelectedIndex = -1; }));
        }

        /// <summary>
        /// Invoke the download event.
        /// </summary>
        /// <param name="nInx">The index of the download.</param>
        /// <param name="nRead">The bytes which has been read.</param>
        /// <param name="nTotal">The target size.</param>
        private void DownloadProgress(int nInx, long nRead, long nTotal)
        {
            _MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                if (nRead == -1 || nTotal == -1)
                {
                    _lstDownloads[nInx].IsDownloadError = true;
                    _DownloadSource[nInx].IsDownloadError = true;
                    _DownloadSource[nInx].Status = UIStrings.str_err_serverconnect;
                    if (nInx < _DownloadSource.Count - 1)
                    {
                        _DownloadData.SelectedIndex = nInx + 1;
                    }
                    else
                    {
                        _tmrInstall.IsEnabled = true;
                    } //if
                }
                else if(nRead < nTotal)
                {
                    int nCur = Convert.ToInt32(nRead * 100 / nTotal);
                    _DownloadSource[nInx].Status = UIStrings.str_downloadprogress + nCur + "%";
                }
                else
                {
                    _DownloadSource[nInx].Status = UIStrings.str_installwait;
                    if (nInx < _DownloadSource.Count - 1)
                    {
                        _DownloadData.SelectedIndex = nInx + 1;
                    }
                    else
                    {
                        _tmrInstall.IsEnabled = true;
                    } //if
                } //if
            })); 
        }

        /// <summary>
        /// Load the specific language with resource files.
        /// </summary>
        /// <param name="nLCID">Language ID.</param>
        private void LoadLang(int nLCID)
        {
            CultureInfo ciTarget = new CultureInfo(nLCID);
            Thread.CurrentThread.CurrentUICulture = ciTarget;
            if (ciTarget.TwoLetterISOLanguageName.Equals("ar", StringComparison.CurrentCultureIgnoreCase) ||
                ciTarget.TwoLetterISOLanguageName.Equals("he", StringComparison.CurrentCultureIgnoreCase))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                _lnkUpdate.Foreground = Brushes.Black;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
                _lnkUpdate.Foreground = Brushes.White;
            } //if

            _tblkSelectLang.Text = UIStrings.str_selectlang;
            _btnRegisterEULA.ToolTip = UIStrings.str_tt_registerkey;
            _tblkRegisterEULA.Text = UIStrings.str_registerkey;
            _tblkAccept.Text = UIStrings.str_accept;
            _btnGo.ToolTip = UIStrings.str_tt_offersdownload;
            TextBlock cb = (TextBlock)_Offer0.Template.FindName("CheckText", _Offer0);
            cb.Text = UIStrings.str_downloadremove;
            cb = (TextBlock)_Offer1.Template.FindName("CheckText", _Offer1);
            cb.Text = UIStrings.str_downloadremove;
            cb = (TextBlock)_Offer2.Template.FindName("CheckText", _Offer2);
            cb.Text = UIStrings.str_downloadremove;
            cb = (TextBlock)_Offer3.Template.FindName("CheckText", _Offer3);
            cb.Text = UIStrings.str_downloadremove;
            cb = (TextBlock)_Offer4.Template.FindName("CheckText", _Offer4);
            cb.Text = UIStrings.str_downloadremove;
            _tblkDownloadInstall.Text = UIStrings.str_downloadinstall;
            _tblkUpdateCheck.Text = UIStrings.str_checkupdates;
            _tblkAppDownloadInstall.Text = UIStrings.str_appdownloadinstall;
            _tblkInstallReboot.Text = UIStrings.str_installreboot;
            _tblkInstallAccess.Text = UIStrings.str_installaccess;
            _btnRegisterDownload.ToolTip = UIStrings.str_tt_registerkey;
            _tblkRegisterDownload.Text = UIStrings.str_registerkey;
            _btnCancel.ToolTip = UIStrings.str_tt_cancel;
            _tblkCanel.Text = UIStrings.str_cancel;
            _tblkFinished.Text = UIStrings.str_finished;

            // Set EULA files accoring to language
            string strResDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (ciTarget.TwoLetterISOLanguageName.Equals("zh", StringComparison.CurrentCultureIgnoreCase))
            {
                strResDir = Path.Combine(strResDir, ciTarget.Name);
            }
            else
            {
                strResDir = Path.Combine(strResDir, ciTarget.TwoLetterISOLanguageName);
            } //if
            string strEula = Path.Combine(strResDir, "eula.rtf");
            FileStream fileStream = new FileStream(strEula, FileMode.Open);
            TextRange textRange = new TextRange(_eulatext.Document.ContentStart, _eulatext.Document.ContentEnd);
            textRange.Load(fileStream, DataFormats.Rtf);
            fileStream.Close();
        }

        private void DownloadImage(string strDestPath, string strSrcUrl)
        {
            try
            {
                // Send the GET request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strSrcUrl);
                request.KeepAlive = false;
                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        using (System.Drawing.Bitmap img = new System.Drawing.Bitmap(sr.BaseStream))
                        using (FileStream fs = new FileStream(strDestPath, FileMode.Create, FileAccess.Write))
                        {
                            img.Save(fs, ImageFormat.Png);
                            fs.Close();
                        } //using
                        sr.Close();
                    } //using
                    response.Close();
                } //using
            }
            catch
            {
            } //try
        }

        private void DeleteFolder(string strPath)
        {
            // Delete all subdirs two
            foreach (string sub in Directory.GetDirectories(strPath))
            {
                DeleteFolder(sub);
            } //foreach

            // Delete the files here
            foreach (string file in Directory.GetFiles(strPath))
            {
                FileInfo fi = new FileInfo(file);
                fi.Attributes = FileAttributes.Normal;
                fi.Delete();
            } //foreach

            // Last, Delete the folder
            Directory.Delete(strPath);
        }

        private bool WriteOfferCache(string strPath, string strLine)
        {
            bool bStatus = false;
            using (TextWriter tw = new StreamWriter(Path.Combine(strPath, "cache.dat"), true))
            {
                tw.WriteLine(strLine);
                tw.Close();
            } //using
            return bStatus;
        }

        private bool IsGuestAcct()
        {
            bool bIsGuest = false;
            try
            {
                WindowsIdentity wi = WindowsIdentity.GetCurrent();
                WindowsPrincipal wp = new WindowsPrincipal(wi);
                bIsGuest = wp.IsInRole(WindowsBuiltInRole.Guest);
            }
            catch
            {
            } //try

            return bIsGuest;
        }

    }
}
