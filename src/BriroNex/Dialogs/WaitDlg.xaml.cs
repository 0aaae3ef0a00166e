using System.Threading;
using System.Windows;
using BriroNex.Resources;

namespace BriroNex.Dialogs
{
	/// <summary>
	/// Interaction logic for WaitDlg.xaml
	/// </summary>
	public partial class WaitDlg : Window
	{
		Thread _WorkerThread;

		/// <summary>
		/// Constructor for the wait dialog
		/// </summary>
		/// <param name="workerThread">Thread to wait for; the dialog closes once it has ended.</param>
		public WaitDlg(Thread workerThread)
		{
			InitializeComponent();
			_WorkerThread = workerThread;
			_tblkStatus.Text = UIStrings.str_offerfind;
		}

		/// <summary>
		/// Routine called when the wait dialog is loaded.
		/// </summary>
		/// <param name="sender">UI element that originated this call.</param>
		/// <param name="e">Arguments for this event.</param>
		private void _WaitDlg_Loaded(object sender, RoutedEventArgs e)
		{
			Thread waitThread = new Thread(new ThreadStart(WaitThread));
			waitThread.IsBackground = true;
			waitThread.Start();
		}

		/// <summary>
		/// This function waits for the worker thread to end, then closes the dialog.
		/// </summary>
		private void WaitThread()
		{
			_WorkerThread.Join();
			this._WaitDlg.Dispatcher.Invoke((ThreadStart)delegate()
			{
				this.Close();
			});
		}
	}
}
