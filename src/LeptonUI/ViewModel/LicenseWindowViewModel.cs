/*
 * Backs the licence window: it holds the entered licence code and a busy flag for binding, and
 * runs activation when OK is invoked. OkCommand calls Ok, which marks the model busy and runs
 * ActivateLicense on a worker task. ActivateLicense asks LicenceManager for a licence, reports the
 * outcome in a message box, and then either clears the busy flag or raises Activated. The buy-page
 * address is read straight from application settings.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using MahApps.Metro.Controls;
using WinLep.Common;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using WinLep.Licensing;
using LeptonUI.Properties;
using LeptonUI.Runtime;
using LeptonUI.Strings;

namespace LeptonUI.ViewModel
{
	public class LicenseWindowViewModel : ViewModelBase
	{
		public LicenseWindowViewModel()
		{
            
            Bootstrap.Initialize();
            // The code starts as an empty string rather than null, so the Length check in Ok works
            // before anything is typed.
            this.licenseCode = "";
         
		}
        private void ActivateLicense()
		{
			// Nothing happens unless this string-table flag is set.
			if (StringTable.GetFlag(88))
			{
				string result = LicenceManager.RequestLicence(this.LicenseCode);
				// The reply is compared with a fixed string-table entry. Any other reply is
				// treated as error text and shown as is.
				if (result == StringTable.Get(3582))
				{
					// A granted licence whose expiration date is already past counts as a failure.
					// The date goes into the message and the busy flag is cleared so another code
					// can be tried.
					if (LicenceManager.ExpirationDate < DateTime.Now)
					{
						Helpers.ShowMessage(Helpers.GetResourceString(StringTable.Get(7172), new object[] { LicenceManager.ExpirationDate.ToShortDateString() }), StringTable.Get(1706), false, false, null);
						this.IsActivating = false;
						return;
					}
					Helpers.ShowMessage(Helpers.GetResourceString(StringTable.Get(7204)), StringTable.Get(1706), false, false, null);
					// Subscribers run on this worker thread, so they must marshal any UI work
					// themselves.
					if (this.Activated != null)
					{
						this.Activated(this);
						return;
					}
				}
				else
				{
					Helpers.ShowMessage(result, StringTable.Get(1706), false, false, null);
					this.IsActivating = false;
				}
			}
		}
		internal event CallbackEvents Activated;
		public string LicenseCode
		{
			get
			{
				return this.licenseCode;
			}
			set
			{
				// MvvmLight's Set stores the value and raises PropertyChanged only when it differs
				// from the old value.
				this.Set(StringTable.Get(7084), ref this.licenseCode, value);
			}
		}
		public string BuyLicenseUrl
		{
			get
			{
				return Settings.Default.BuyUrl;
			}
		}
		private string licenseCode;
		public bool IsActivating
		{
			get
			{
				return this.isActivating;
			}
			set
			{
				this.Set(StringTable.Get(7110), ref this.isActivating, value);
				// NotIsActivating has no setter and so raises no notification of its own. This
				// extra notification, under a string-table name, is raised on every assignment,
				// even when the value is unchanged.
				this.RaisePropertyChanged(StringTable.Get(7138));
			}
		}
		public bool NotIsActivating {
			get {
				return !this.isActivating;
			}
		}
		private bool isActivating;
		private RelayCommand okCommand;
		public RelayCommand OkCommand
		{
			get
			{
				// The command is created on first read, so every later read returns the same
				// instance.
				if (this.okCommand == null)
					this.okCommand = new RelayCommand(this.Ok);
				return this.okCommand;
			}
		}
		private void Ok()
		{
			// There is no trimming, so a code made only of spaces still starts activation.
			if (this.LicenseCode.Length > 0)
			{
				// The flag is set on the calling thread before the task starts, so the UI shows
				// the busy state right away.
				this.IsActivating = true;
				// Activation runs off the UI thread, so the licence request does not block the
				// window.
				Task.Factory.StartNew(() =>
				{
					this.ActivateLicense();
				});
			}
		}
	}
}
