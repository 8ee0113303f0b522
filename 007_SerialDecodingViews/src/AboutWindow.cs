/*
 * Builds the text shown in the about window, combining application details with facts about the
 * connected device read from an AboutBoxViewModel. GetDeviceProperties yields one string per line,
 * and FormatDeviceProperties joins them with newlines. The button handlers open a localized link
 * or run the view model's update check. Subscriptions held in the CompositeDisposable are released
 * when the window is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reflection;
using System.Text;
using AppKit;
using CoreImage;
using Foundation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
	public partial class AboutWindow : NSWindow
	{
		/// <summary>
		/// Resolved once from the container and shared by every AboutWindow instance.
		/// </summary>
		private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();

		private readonly AboutBoxViewModel aboutBoxViewModel;
		private ThemedButton3 okButton;
		private readonly ThemedTextField2 nameField;
		private ThemedTextView2 devicePropertiesField;
		private NSImageView iconImageView;
		private ThemedButton3 hyperlinkButton;
		private ThemedButton3 checkForUpdatesButton;
		private readonly CompositeDisposable disposables;

		private const NSWindowStyle DefaultWindowStyle = NSWindowStyle.Closable | NSWindowStyle.Titled | NSWindowStyle.DocModal;

		protected override void Dispose(bool disposing)
		{
			// Managed disposables are released only on an explicit Dispose, not during
			// finalization.
			if (disposing)
				disposables.Dispose();
			base.Dispose(disposing);
		}

		private void HyperlinkButtonClicked(object sender, EventArgs e)
		{
			NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(Localizer.GetString("CommonTerms.VelbebexHyperlink"))); 
		}

		private void UpdateCheckButtonClicked(object sender, EventArgs e)
		{
			aboutBoxViewModel.UpdateCheckCommand.Execute(null);
			// Reads the flag again after the command runs, so the button shows whatever state the
			// command left in the view model.
			checkForUpdatesButton.Enabled = aboutBoxViewModel.CheckForUpdatesButtonEnabled;
		}

		private void UnsubscribeHyperlinkButton()
		{
			hyperlinkButton.Clicked -= HyperlinkButtonClicked;
		}

		private string FormatDeviceProperties()
		{
			var sb = new StringBuilder();

			foreach (var value in GetDeviceProperties())
			{
				sb.AppendLine(value);
			}

			// Trim drops the newline that AppendLine adds after the last line, and also drops a
			// trailing empty firmware line.
			return sb.ToString().Trim();
		}

		private IEnumerable<string> GetDeviceProperties()
		{
			string applicationName = Localizer.GetString("CommonTerms.ApplicationName");
			yield return string.Format(NumberFormatInfo.CurrentInfo, "{0} - {1} ",
										applicationName,
										Localizer.GetString("CommonTerms.Application.Description"));

			var copyright = NSBundle.MainBundle.ObjectForInfoDictionary("NSHumanReadableCopyright");
			var version = Assembly.GetExecutingAssembly().GetName().Version;

			yield return string.Format(Localizer.GetString("CommonTerms.AboutDialog_version"), version);
			yield return copyright.ToString();
			yield return ""; // will serve as a kind of vertical spacer

			// A disconnected device gets one message line, and none of the device properties below
			// are read.
			if (!aboutBoxViewModel.Connected)
			{
				yield return Localizer.GetString("CommonTerms.DeviceNotConnected");
				yield break;
			}

			yield return Localizer.GetString("DeviceInfo.Model") +
						 string.Format(": {0}", aboutBoxViewModel.DeviceModel);

			yield return Localizer.GetString("DeviceInfo.SerialNumber") +
						 string.Format(": {0}", aboutBoxViewModel.SerialNumber);

			yield return Localizer.GetString("DeviceInfo.DriverVersion") +
						 string.Format(": {0}", aboutBoxViewModel.DriverVersion);

			if (!aboutBoxViewModel.HasExtendedInfo)
				yield break;

			// Only one of these two lines is produced: the USB version for USB ports, otherwise
			// the port.
			if (aboutBoxViewModel.IsUSBPort)
			{
				yield return Localizer.GetString("DeviceInfo.UsbVersion") +
							 string.Format(": {0:F1}", aboutBoxViewModel.USBVersion);
			}
			else
			{
				yield return Localizer.GetString("DeviceInfo.Port") +
							 string.Format(": {0}", aboutBoxViewModel.Port);
			}

			yield return Localizer.GetString("DeviceInfo.CalibrationDate") +
						 string.Format(": {0}", aboutBoxViewModel.CalibrationDate);

			yield return Localizer.GetString("DeviceInfo.HardwareVersion") +
						 string.Format(": {0}", aboutBoxViewModel.HardwareVersion);

			var stringBuilder = new StringBuilder();

			// Firmware and FPGA share one line. With both set it reads "label: X / Y". With only
			// FPGA it reads "label: Y". With neither set the line is empty.
			if (aboutBoxViewModel.FirmwareVersion != String.Empty)
			{
				stringBuilder.Append(Localizer.GetString("DeviceInfo.FirmwareVersion") +
			                        ": " +
			                        aboutBoxViewModel.FirmwareVersion);
			}

			if (!string.IsNullOrEmpty(aboutBoxViewModel.FpgaVersion))
			{
				stringBuilder.Append(stringBuilder.Length > 0
					                     ? " / " + aboutBoxViewModel.FpgaVersion
					                     : Localizer.GetString("DeviceInfo.FirmwareVersion") +
					                       ": " +
					                       aboutBoxViewModel.FpgaVersion);
			}

			yield return stringBuilder.ToString();
		}
	}
}
