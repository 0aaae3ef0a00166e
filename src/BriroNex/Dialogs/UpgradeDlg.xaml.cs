using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BriroNex.Resources;
using ICSharpCode.SharpZipLib.Zip;

namespace BriroNex.Dialogs
{
	/// <summary>
	/// Interaction logic for UpgradeDlg.xaml
	/// </summary>
	public partial class UpgradeDlg : Window
	{
		bool _bIsError = false;
		Thread _DownloadThread; 
		string _strURL = string.Empty;

		/// <summary>
		/// Constructor for the upgrade dialog
		/// </summary>
		public UpgradeDlg(string strURL)
		{
			InitializeComponent();
			_strURL = strURL; 
		}

		/// <summary>
		/// Routine called when the upgrade dialog is loaded.
		/// </summary>
		/// <param name="sender">UI element that originated this call.</param>
		/// <param name="e">Arguments for this event.</param>
		private void _UpgradeDlg_Loaded(object sender, RoutedEventArgs e)
		{
			// The download runs on a worker thread so the dialog stays responsive and can render
			// progress while bytes arrive.
			_DownloadThread = new Thread(new ThreadStart(DownloadThread));
			_DownloadThread.Start();
		}

		/// <summary>
		/// Routine called when the upgrade dialog is closing.
		/// </summary>
		/// <param name="sender">UI element that originated this call.</param>
		/// <param name="e">Arguments for this event.</param>
		private void _UpgradeDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing during a download asks the user first; answering No cancels the close and
			// the download continues.
			if ( _DownloadThread.IsAlive == true )
			{
				if ( MessageBox.Show(UIStrings.str_confirm_cancel, this.Title, MessageBoxButton.YesNo, 
					MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes )
				{
					_DownloadThread.Abort();
				}
				else
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Routine called when the dialog needs to be moved.
		/// </summary>
		/// <param name="sender">UI element that originated this call.</param>
		/// <param name="e">Arguments for this event.</param>
		private void DragWindow(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		/// <summary>
		///	Routine called when the user click the OK button. 
		/// </summary>
		/// <param name="sender">UI element that originated this call.</param>
		/// <param name="e">Arguments for this event.</param>
		private void _btnDone_Click(object sender, RoutedEventArgs e)
		{
			// The dialog reports success only when the worker has finished and no error was
			// flagged; pressing the button mid-download returns false.
			if ( _DownloadThread.IsAlive == false && _bIsError == false )
				this.DialogResult = true;
			else
				this.DialogResult = false;
		}

		/// <summary>
		/// This function is the worker thread that downloads the upgrade files from a user specified URL.
		/// </summary>
		private void DownloadThread()
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_strURL);
				request.KeepAlive = false;
				try
				{
					//Check if the HTTP service is available
					using ( WebResponse response = request.GetResponse() )
					{
						// A length of 0, or -1 when the server sends none, is reported as a
						// connection error because progress is computed against this total.
						if ( response.ContentLength > 0 )
						{
							//Create a temporary file to store the downloaded package for processing.
							string strLocalPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
							strLocalPath = Path.Combine(strLocalPath, "BriroNex\\upgrade.zip");

							//Using HTTP download service and copy it to a temporary location.
							using ( WebClient client = new WebClient() )
							{
								using ( Stream sourceStream = client.OpenRead(_strURL) )
								{
									using ( FileStream targetStream = new FileStream(strLocalPath, FileMode.Create, FileAccess.Write) )
									{
										int value;
										byte[] buffer = new byte[2048];
										while ( (value = sourceStream.Read(buffer, 0, buffer.Length)) > 0 )
										{
											targetStream.Write(buffer, 0, value);
											UpdateProgress(targetStream.Length, response.ContentLength);
										}
										targetStream.Close();
									}
									sourceStream.Close();
								}

								//Use the SharpZipLib to decompress the HTTP package.
								string strExePath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
								using ( ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(strLocalPath)) )
								{
									ZipEntry zipEntry;
									while ( (zipEntry = zipInputStream.GetNextEntry()) != null )
									{
										//Process only the updater entries inside the downloaded package.
										if ( zipEntry.Name.Contains("Updater") )
										{
											// Removing this prefix makes entry paths relative to
											// the executable's folder.
											string strEntryName = zipEntry.Name.Replace("club_application/", "");
											// Entries whose resolved path falls outside the
											// executable's folder, such as "../x.dll", are
											// skipped.
											if ( !IsInsideFolder(strExePath, Path.Combine(strExePath, strEntryName)) )
												continue;
											if ( zipEntry.IsDirectory == true )
											{
												string strEntryPath = Path.Combine(strExePath, strEntryName);
												Directory.CreateDirectory(strEntryPath);
											}
											else
											{
												string strFilePath = Path.Combine(strExePath, strEntryName);
												using ( FileStream targetStream = new FileStream(strFilePath, FileMode.Create, FileAccess.Write) )
												{
													int value;
													byte[] buffer = new byte[2048];
													while ( (value = zipInputStream.Read(buffer, 0, buffer.Length)) > 0 )
													{
														targetStream.Write(buffer, 0, value);
														UpdateProgress(targetStream.Length, response.ContentLength);
													}
													targetStream.Close();                                                
												}
											}
										}
									}
									zipInputStream.Close();
								}

								//Update the processing status.
								this._UpgradeDlg.Dispatcher.Invoke((ThreadStart)delegate()
								{
									_Progress.Value = 100;
									_tblkStatus.Text = UIStrings.str_downloadcomplete;
									_btnDone.Content = UIStrings.str_finished;
								});
							}
						}
						else
						{
							//Report error condition to user
							UpdateProgress(0, -1);
						}
					}
				}
				catch
				{
					UpdateProgress(-1, 0);
				}
			}
			catch
			{
				UpdateProgress(-1, 0);
			}
		}

		private static bool IsInsideFolder(string strBasePath, string strPath)
		{
			string strBase = Path.GetFullPath(strBasePath);
			// Without the trailing separator, "C:\App" would also match "C:\AppOther\file".
			if ( !strBase.EndsWith(Path.DirectorySeparatorChar.ToString()) )
				strBase += Path.DirectorySeparatorChar;
			return Path.GetFullPath(strPath).StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
		}

		private void UpdateProgress(long nRead, long nTotal)
		{
			this._UpgradeDlg.Dispatcher.Invoke((ThreadStart)delegate()
			{
				// A -1 in either argument is the error signal. It sets the flag that makes the
				// Done button return false. Error calls pass 0 as the total, so this test must
				// come before the division.
				if ( nRead == -1 || nTotal == -1 )
				{
					_tblkStatus.Text = UIStrings.str_err_connection;
					_bIsError = true;
				}
				else
				{
					// Percentage of the total, for example 512 of 2048 bytes gives 25.
					_Progress.Value = Convert.ToInt32((nRead * 100) / nTotal);
				}
			});
		}
	}
}
