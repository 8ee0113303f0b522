/*
 * Runs the crash dialog shown after the main application fails. It reads a log path, an executable
 * path and a culture name from the command line, builds a fixed-size window of five stacked
 * sections in code, and acts on the user's choice when the window goes away. ViewDidLoad creates
 * the controls and wires their handlers. The Send Now and Don't Send handlers only record the
 * choice in two flags and close the window; ViewDidDisappear then reads those flags and the
 * restart checkbox, hands the log to ReportBuilder, saves preferences, may relaunch the
 * application, and terminates the reporter. The details link opens a separate viewer that shows
 * the built report or an error text.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using AppKit;
using Foundation;
using CrashReporter.Common;
using CrashReporter.Common.CrashPreferences;
using CrashReporter.Cocoa.Controls;
using Launcher;

namespace CrashReporter.Cocoa
{
    /// <summary>
    /// The Register name lets the Objective-C runtime create this controller through the IntPtr
    /// constructor, while every subview it shows is built in code by CreateCrashScreen.
    /// </summary>
    [Register("ViewController")]
    public class ViewController : NSViewController
    {
        /// <summary>
        /// Taken from the third command-line entry. It is used both to find Oem.dll beside the
        /// executable and, through its bare file name, to relaunch the application.
        /// </summary>
        private readonly string mExecutablePath;
        /// <summary>
        /// Taken from the second command-line entry and left as an empty string when absent.
        /// OnDetailsLinkClicked then finds no such file and shows the not-found text with empty
        /// quotes.
        /// </summary>
        private readonly string mLogFilePath;
        private readonly CrashReporterResourceManager mResources;
        /// <summary>
        /// Holds the RestartApp flag that seeds the checkbox and is updated on each toggle. It is
        /// written back by SavePreferences when the dialog closes.
        /// </summary>
        private readonly CrashReporterPreferences mCrashReporterPreferences;

        private HyperlinkControl mDetailsLink;
        private NSButton mSendNowButton;
        private NSButton mDontSendButton;
        private NSButton mRestartButton;

        /// <summary>
        /// Set to true only by the Send Now handler, and read only if mResponseChosen is also true.
        /// </summary>
        private bool mUseInternetTransfer = false;
        /// <summary>
        /// Stays false when the window is closed by any means other than the two buttons. In that
        /// case ViewDidDisappear neither restarts nor uploads.
        /// </summary>
        private bool mResponseChosen = false;

        public ViewController(IntPtr handle) : base(handle)
        {
            // GetCommandLineArgs puts the program itself at index 0, so the caller's values start
            // at index 1: log path, then executable path, then culture name.
            var arguments = Environment.GetCommandLineArgs();

            var logFile = arguments.Length > 1 ? arguments[1] : "";
            mLogFilePath = logFile;
            var applicationFullName = arguments.Length > 2 ? arguments[2] : "GarraRio7.exe";
            mExecutablePath = applicationFullName;
            // Oem.dll is looked for beside the crashed executable. With the default
            // "GarraRio7.exe", which has no directory part, GetDirectoryName returns an empty
            // string, so the result is just "Oem.dll", resolved against the current working
            // directory.
            var oemPath = Path.Combine(Path.GetDirectoryName(mExecutablePath), "Oem.dll");
            // A culture name from the fourth argument is passed to the CultureInfo constructor,
            // which throws for a name it does not recognise. Without that argument the current
            // UI-independent culture of the process is used.
            var culture = arguments.Length > 3 ? new System.Globalization.CultureInfo(arguments[3]) : System.Globalization.CultureInfo.CurrentCulture;

            // Casting null to string picks the constructor overload whose third parameter is a
            // string.
            mResources = new CrashReporterResourceManager(culture, oemPath, (string)null);

            // The "as string" cast leaves Title null if the resource is missing or not a string.
            // ViewDidAppear copies this Title onto the window, and the report viewer reuses it.
            Title = mResources.GetLocalisedObject("CommonTerms.CrashReporterTitle") as string;

            mCrashReporterPreferences = new CrashReporterPreferences();
        }

        #region Crash Screen creation

        /// <summary>
        /// Override this method to retrieve notifications that the view controller's view has loaded.
        /// </summary>
        public override void ViewDidLoad()
        {
            // CreateCrashScreen must run before SubscribeEvents, because the link and buttons that
            // get handlers are only assigned inside it; reversing the two calls would dereference
            // null fields.
            base.ViewDidLoad();
            CreateCrashScreen();
            SubscribeEvents();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Window settings are applied here rather than in ViewDidLoad because View.Window is
            // not set until the view is placed in a window.
            this.View.Window.StyleMask = (NSWindowStyle)ResourceAccessor.GetInt(17);
            this.View.Window.Center();
            this.View.Window.Title = Title;
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();

            // A recorded choice uses the checkbox state and the chosen transfer mode. Any other
            // way of closing passes false for both, so there is no restart and no upload.
            if (mResponseChosen)
                RestartApplicationIfRequired(mRestartButton.State == NSCellStateValue.On, mUseInternetTransfer);
            else
                RestartApplicationIfRequired(false, false);

            // Handlers are removed before the application is terminated. Dispose calls the same
            // method again when the controller is disposed.
            UnsubscribeEvents();

            // Terminate when the crash reporter has finished
            NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
        }

        /// <summary>
        /// Passes straight through to the base property and adds no behaviour.
        /// </summary>
        public override NSObject RepresentedObject
        {
            get { return base.RepresentedObject; }
            set { base.RepresentedObject = value; }
        }

        void RestartApplicationIfRequired(bool restart, bool useInternetTransfer)
        {
            // The log file path itself, not its contents, is what goes to ReportBuilder.
            var crashMessage = mLogFilePath;
            // The report is handed on whichever button was pressed; the last argument alone
            // decides between upload and disposal, so leaving the dialog without a choice still
            // passes false and the report is not uploaded.
            // The App.config setting CrashReportUrl can point the upload elsewhere.
            var crashReportRecipient = ConfigurationManager.AppSettings["CrashReportUrl"] ?? "https://crashreport.syrovex.com";
            // The path part is passed separately from the base address chosen above.
            var applicationPath = "/api/upload";

            // The report is handled first, preferences are saved second, and the relaunch comes
            // last, so the restarted application starts only after both have finished.
            ReportBuilder.HandleReport(crashMessage, crashReportRecipient, applicationPath, useInternetTransfer);

            mCrashReporterPreferences.SavePreferences();

            if (restart)
                RestartApplication();
        }

        void RestartApplication()
        {
            // Only the bare file name is kept, so "/some/dir/GarraRio7.exe" becomes "GarraRio7"
            // and the command run is "open -a GarraRio7.app"; the directory in the path plays no
            // part in finding the application to restart.
            var nameWithoutExtension = Path.GetFileNameWithoutExtension(mExecutablePath);
            // The macOS open command launches an application bundle by name, so no window or
            // console of its own is wanted here.
            var startinfo = new ProcessStartInfo()
            {
                Arguments = $"-a {nameWithoutExtension}.app",
                WindowStyle = ProcessWindowStyle.Normal,
                CreateNoWindow = true,
                FileName = "open"
            };

            try
            {
                // The using block disposes only the Process object at once, without waiting. The
                // launched application keeps running, and any exception from starting it is caught
                // so that closing continues.
                using (var pProcess = System.Diagnostics.Process.Start(startinfo))
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the whole dialog as five sections, top message, report message, link line,
        /// restart checkbox, and send buttons, inside one base view that is inset from the
        /// controller's view.
        /// </summary>
        void CreateCrashScreen()
        {
            var topView = CreateTopView();
            var baseView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            View.AddSubview(baseView);

            var middleView = CreateMiddleView();
            var bottomView = CreateBottomView();
            var restartView = CreateRestartSection();
            var sendView = CreateSendSection();

            baseView.AddSubview(topView);
            baseView.AddSubview(middleView);
            baseView.AddSubview(bottomView);
            baseView.AddSubview(restartView);
            baseView.AddSubview(sendView);

            // These two constraints fix the controller's view to a constant height and width taken
            // from resources, which sets the size of the window content.
            View.AddConstraint(NSLayoutConstraint.Create(View, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(21)));
            View.AddConstraint(NSLayoutConstraint.Create(View, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(19)));

            CreateBaseConstraints(baseView, topView, middleView, bottomView, restartView, sendView);
        }

        /// <summary>
        /// Pins the base view inside View with a 4-point top margin and resource-supplied offsets
        /// on the other three sides. It then stacks the five sections, each as wide as the base
        /// view, with each top placed 4 points below the bottom of the one above. Every section
        /// gets a fixed height, so the heights plus the four 4-point gaps must fit within the fixed
        /// view height.
        /// </summary>
        void CreateBaseConstraints(NSView baseView, NSView upperView, NSView middleView, NSView lowerView, NSView restartView, NSView sendView)
        {
            View.AddConstraint(NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 4));
            View.AddConstraint(NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, ResourceAccessor.GetInt(23)));
            View.AddConstraint(NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, ResourceAccessor.GetInt(24)));
            View.AddConstraint(NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, ResourceAccessor.GetInt(25)));

            baseView.AddConstraint(NSLayoutConstraint.Create(upperView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(upperView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(upperView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Top, 1, 0));
            // Both arguments to Math.Max are the same resource value, so the top section gets that
            // height.
            baseView.AddConstraint(NSLayoutConstraint.Create(upperView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, Math.Max(ResourceAccessor.GetInt(26), ResourceAccessor.GetInt(26))));

            baseView.AddConstraint(NSLayoutConstraint.Create(middleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(middleView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(middleView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, upperView, NSLayoutAttribute.Bottom, 1, 4));
            baseView.AddConstraint(NSLayoutConstraint.Create(middleView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(26)));

            baseView.AddConstraint(NSLayoutConstraint.Create(lowerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(lowerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(lowerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, middleView, NSLayoutAttribute.Bottom, 1, 4));
            // The link line and the restart section share one height value.
            baseView.AddConstraint(NSLayoutConstraint.Create(lowerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(27)));

            baseView.AddConstraint(NSLayoutConstraint.Create(restartView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(restartView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(restartView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, lowerView, NSLayoutAttribute.Bottom, 1, 4));
            baseView.AddConstraint(NSLayoutConstraint.Create(restartView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(27)));

            baseView.AddConstraint(NSLayoutConstraint.Create(sendView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Left, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(sendView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, baseView, NSLayoutAttribute.Right, 1, 0));
            baseView.AddConstraint(NSLayoutConstraint.Create(sendView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, restartView, NSLayoutAttribute.Bottom, 1, 4));
            // The send section uses the same height value as the buttons inside it, so the buttons
            // fill it vertically.
            baseView.AddConstraint(NSLayoutConstraint.Create(sendView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(28)));
        }

        /// <summary>
        /// Places the wrapped bold message at the top left and the application icon at the top
        /// right. The icon is kept square by giving its width and height the same resource value.
        /// </summary>
        NSView CreateTopView()
        {
            var text = mResources.GetLocalisedObject("CommonTerms.ApplicationCrashedMessage") as string;

            var topView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var topLabel = AssignNonBoldLabel(text, ResourceAccessor.GetInt(29), NSFont.BoldSystemFontOfSize(ResourceAccessor.GetInt(9)));
            // The icon bytes come from the localised resources. If that lookup does not yield a
            // byte array, the "as" cast gives null and the MemoryStream constructor throws.
            var velbebexImage = new NSImageView() { Image = NSImage.FromStream(new MemoryStream(mResources.GetLocalisedObject("CommonTerms.ApplicationIcon") as byte[])), TranslatesAutoresizingMaskIntoConstraints = false };

            topView.AddSubview(topLabel);
            topView.AddSubview(velbebexImage);

            topView.AddConstraint(NSLayoutConstraint.Create(topLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, topView, NSLayoutAttribute.Left, 1, 0));
            topView.AddConstraint(NSLayoutConstraint.Create(topLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topView, NSLayoutAttribute.Top, 1, 0));
            topView.AddConstraint(NSLayoutConstraint.Create(topLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(26)));

            topView.AddConstraint(NSLayoutConstraint.Create(velbebexImage, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topView, NSLayoutAttribute.Top, 1, 0));
            topView.AddConstraint(NSLayoutConstraint.Create(velbebexImage, NSLayoutAttribute.Right, NSLayoutRelation.Equal, topView, NSLayoutAttribute.Right, 1, 0));
            topView.AddConstraint(NSLayoutConstraint.Create(velbebexImage, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(26)));
            topView.AddConstraint(NSLayoutConstraint.Create(velbebexImage, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(26)));

            return topView;
        }

        /// <summary>
        /// Holds a single wrapping label at the top left, sized by the same height value as the top
        /// section.
        /// </summary>
        NSView CreateMiddleView()
        {
            var text = mResources.GetLocalisedObject("CommonTerms.ApplicationCrashedReportMessage") as string;

            var middleView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var middleLabel = AssignNonBoldLabel(text, ResourceAccessor.GetInt(30), NSFont.SystemFontOfSize(ResourceAccessor.GetInt(9)));

            middleView.AddSubview(middleLabel);

            middleView.AddConstraint(NSLayoutConstraint.Create(middleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(26)));
            middleView.AddConstraint(NSLayoutConstraint.Create(middleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, middleView, NSLayoutAttribute.Left, 1, 0));
            middleView.AddConstraint(NSLayoutConstraint.Create(middleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, middleView, NSLayoutAttribute.Top, 1, 0));

            return middleView;
        }

        /// <summary>
        /// The label and link have no width or height constraints, so both take their natural size.
        /// The link's left edge is tied to the label's right edge, so the two read as one line of
        /// text.
        /// </summary>
        NSView CreateBottomView()
        {
            var secondaryText = mResources.GetLocalisedObject("CommonTerms.ApplicationCrashedHyperlinkMessage") as string;
            var bottomView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var bottomLabel = AssignNonBoldLabel(secondaryText, NSFont.SystemFontOfSize(ResourceAccessor.GetInt(9)));
            var hyperlinkText = mResources.GetLocalisedObject("CommonTerms.ClickHere") as string;
            // The control is kept in a field because SubscribeEvents and UnsubscribeEvents attach
            // and detach its click handler.
            mDetailsLink = ConfigureHyperlinkControl(hyperlinkText);

            bottomView.AddSubview(bottomLabel);
            bottomView.AddSubview(mDetailsLink);

            bottomView.AddConstraint(NSLayoutConstraint.Create(bottomLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bottomView, NSLayoutAttribute.Left, 1, 0));
            bottomView.AddConstraint(NSLayoutConstraint.Create(bottomLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bottomView, NSLayoutAttribute.Top, 1, 0));

            bottomView.AddConstraint(NSLayoutConstraint.Create(mDetailsLink, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bottomLabel, NSLayoutAttribute.Right, 1, 0));
            bottomView.AddConstraint(NSLayoutConstraint.Create(mDetailsLink, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bottomView, NSLayoutAttribute.Top, 1, 0));

            return bottomView;
        }

        /// <summary>
        /// The control is styled to look like inline text: it has no bezel or background, cannot be
        /// edited, and can still be selected.
        /// </summary>
        HyperlinkControl ConfigureHyperlinkControl(string linkText)
        {
            return new HyperlinkControl(linkText, NSFont.SystemFontOfSize(ResourceAccessor.GetInt(9)))
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bezeled = false,
                DrawsBackground = false,
                Editable = false,
                AllowsEditingTextAttributes = true,
                Selectable = true
            };
        }

        /// <summary>
        /// Adds wrapping to the plain label. PreferredMaxLayoutWidth caps the width the label
        /// reports for itself, and word wrapping sends longer text onto more lines instead of
        /// widening it.
        /// </summary>
        NSTextField AssignNonBoldLabel(string text, int preferredMaxLayoutWidth, NSFont font)
        {
            var label = AssignNonBoldLabel(text, font);
            label.PreferredMaxLayoutWidth = preferredMaxLayoutWidth;
            ((NSTextFieldCell)label.Cell).LineBreakMode = NSLineBreakMode.ByWordWrapping;
            ((NSTextFieldCell)label.Cell).Wraps = true;
            return label;
        }

        /// <summary>
        /// Builds a read-only, borderless, transparent, left-aligned text field that is used as a
        /// static label. The font is whatever the caller passes, so the top message receives a bold
        /// font through this method.
        /// </summary>
        NSTextField AssignNonBoldLabel(string text, NSFont font)
        {
            var label = new NSTextField();
            label.StringValue = text;
            label.Enabled = true;
            label.Editable = false;
            label.Bezeled = false;
            label.Bordered = false;
            label.DrawsBackground = false;
            label.Alignment = NSTextAlignment.Left;
            label.UsesSingleLineMode = false;
            label.Font = font;
            label.TranslatesAutoresizingMaskIntoConstraints = false;

            return label;
        }
        #endregion

        #region Inherited Crash Screen

        /// <summary>
        /// The checkbox starts in the state saved in the preferences. Its handler copies each
        /// toggle back into the preferences, and ViewDidDisappear reads the button's own state when
        /// deciding whether to relaunch.
        /// </summary>
        NSView CreateRestartSection()
        {
            string restartMessage = mResources.GetLocalisedObject("CommonTerms.RestartMessage") as string;

            mRestartButton = new NSButton()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = restartMessage,
                State = mCrashReporterPreferences.RestartApp ? NSCellStateValue.On : NSCellStateValue.Off,
                Font = NSFont.SystemFontOfSize(ResourceAccessor.GetInt(9))
            };

            var restartView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            restartView.AddSubview(mRestartButton);

            mRestartButton.Activated += OnRestartApplicationChecked;

            restartView.AddConstraint(NSLayoutConstraint.Create(mRestartButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, restartView, NSLayoutAttribute.Left, 1, 0));
            restartView.AddConstraint(NSLayoutConstraint.Create(mRestartButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, restartView, NSLayoutAttribute.Top, 1, 0));

            // Setting the Switch button type turns the button into a checkbox, so clicking flips
            // its state between On and Off.
            mRestartButton.SetButtonType(NSButtonType.Switch);

            return restartView;
        }

        /// <summary>
        /// Both buttons share one width and height and are aligned at the top. Their horizontal
        /// positions come only from two offsets from the section's centre; since the widths are
        /// equal, changing one offset without the other can make the buttons overlap.
        /// </summary>
        NSView CreateSendSection()
        {
            string sendText = mResources.GetLocalisedObject("CommonTerms.SendNow") as string;
            var sendView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            string cancelText = mResources.GetLocalisedObject("CommonTerms.DontSend") as string;

            mSendNowButton = CreateButton(sendText);
            mDontSendButton = CreateButton(cancelText);

            sendView.AddSubview(mSendNowButton);
            sendView.AddSubview(mDontSendButton);

            sendView.AddConstraint(NSLayoutConstraint.Create(mSendNowButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, sendView, NSLayoutAttribute.Top, 1, 0));
            sendView.AddConstraint(NSLayoutConstraint.Create(mDontSendButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, sendView, NSLayoutAttribute.Top, 1, 0));

            sendView.AddConstraint(NSLayoutConstraint.Create(mSendNowButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(28)));
            sendView.AddConstraint(NSLayoutConstraint.Create(mDontSendButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(28)));

            sendView.AddConstraint(NSLayoutConstraint.Create(mSendNowButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(33)));
            sendView.AddConstraint(NSLayoutConstraint.Create(mDontSendButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ResourceAccessor.GetInt(33)));

            sendView.AddConstraint(NSLayoutConstraint.Create(mDontSendButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, sendView, NSLayoutAttribute.CenterX, 1, ResourceAccessor.GetInt(32)));
            sendView.AddConstraint(NSLayoutConstraint.Create(mSendNowButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, sendView, NSLayoutAttribute.CenterX, 1, ResourceAccessor.GetInt(34)));

            return sendView;
        }

        /// <summary>
        /// Gives each action button the shared font and the rounded bezel. The caller is
        /// responsible for its size and position.
        /// </summary>
        NSButton CreateButton(string title)
        {
            var actionButton = new NSButton()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = title,
                Font = NSFont.SystemFontOfSize(ResourceAccessor.GetInt(9)),
                BezelStyle = NSBezelStyle.Rounded
            };

            return actionButton;
        }

        /// <summary>
        /// Detaches exactly the three handlers that SubscribeEvents attaches.
        /// </summary>
        void UnsubscribeEvents()
        {
            mDetailsLink.OnClicked -= OnDetailsLinkClicked;
            mDontSendButton.Activated -= OnCancelButtonClicked;
            mSendNowButton.Activated -= OnSendButtonClicked;
        }
        #endregion

        #region Event handlers
        void SubscribeEvents()
        {
            mDetailsLink.OnClicked += OnDetailsLinkClicked;
            mDontSendButton.Activated += OnCancelButtonClicked;
            mSendNowButton.Activated += OnSendButtonClicked;
        }

        /// <summary>
        /// A new viewer is created for each click and titled with the dialog's title. Its WillClose
        /// handler removes itself and disposes the viewer.
        /// </summary>
        void OnDetailsLinkClicked()
        {
            var reportViewer = new CrashReportViewer(this.Title);

            reportViewer.WillClose += CrashReportDialogWillClose;

            // When the log exists, a non-empty built report is shown, and otherwise the error text
            // from the out parameter. When the log does not exist, the viewer shows the localised
            // not-found text followed by the quoted path, for example "<text> - 'crash.log'".
            if (File.Exists(mLogFilePath))
            {
                var userMessage = ReportBuilder.BuildReport(mLogFilePath, mResources, out var errorMessage);

                reportViewer.ShowReport(!string.IsNullOrEmpty(userMessage) ? userMessage : errorMessage);
            }
            else
            {
                var errorMessage = string.Format("{0} - '{1}'", mResources.GetLocalisedObject("CommonTerms.FileNotFound"), mLogFilePath);
                reportViewer.ShowReport(errorMessage);
            }
        }

        /// <summary>
        /// Looks up the viewer through the application's current modal window rather than the
        /// sender, so it expects that viewer to be the modal window when WillClose fires.
        /// </summary>
        private void CrashReportDialogWillClose(object sender, EventArgs e)
        {
            var reportViewer = (CrashReportViewer)NSApplication.SharedApplication.ModalWindow;

            reportViewer.CloseReport();

            // Removing the handler before Dispose leaves no reference from the viewer's event back
            // to this controller.
            reportViewer.WillClose -= CrashReportDialogWillClose;

            reportViewer.Dispose();
        }

        /// <summary>
        /// The flags are set before Close because closing the window leads to ViewDidDisappear,
        /// which reads them to decide the upload and the restart.
        /// </summary>
        void OnCancelButtonClicked(object sender, EventArgs e)
        {
            mResponseChosen = true;
            mUseInternetTransfer = false;
            this.View.Window.Close();
        }

        /// <summary>
        /// Same as the cancel handler except that it asks for the upload. The flags again have to
        /// be set before the window closes.
        /// </summary>
        void OnSendButtonClicked(object sender, EventArgs e)
        {
            mResponseChosen = true;
            mUseInternetTransfer = true;

            this.View.Window.Close();
        }

        /// <summary>
        /// Updates only the in-memory preference. It is persisted later by SavePreferences in
        /// RestartApplicationIfRequired.
        /// </summary>
        void OnRestartApplicationChecked(object sender, EventArgs e)
        {
            mCrashReporterPreferences.RestartApp = (mRestartButton.State == NSCellStateValue.On);
        }

        #endregion

        /// <summary>
        /// Handlers are detached only on the disposing path, so no managed objects are touched
        /// during finalisation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeEvents();
            }

            base.Dispose(disposing);
        }
    }
}
