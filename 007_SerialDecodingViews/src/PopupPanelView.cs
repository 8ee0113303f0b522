/*
 * A fixed-size themed button that builds a scrolling panel from a view model and gives it to a
 * popup window manager anchored to the button. At construction the button styles itself and
 * subscribes to its own click. It then resolves a view for the view model, wraps it in a resizable
 * panel inside a vertically scrolling view, and creates the manager with two candidate positions.
 * Button clicks reach the manager as parent clicks, and OnClick forwards a dismiss. Each size
 * change of the scroll view recomputes the popup height from the rows of a stack view.
 */
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class PopupPanelView : ThemedButton
    {
        #region Fields

        private MacPopupWindowManager popupPresenter;
        private NSView content;
        /// <summary>
        /// Height constraint of the scroll view. It starts at 100 and only Presenter_Resized
        /// changes it.
        /// </summary>
        private NSLayoutConstraint popupHeight;

        /// <summary>
        /// Owns the content view, panel, scroll view, the resize unsubscription and the presenter,
        /// all released together in Dispose.
        /// </summary>
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Resolved as a field initialiser, so it is ready before the constructor body calls
        /// Initialise.
        /// </summary>
        private readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        #endregion

        #region Constructors

        public PopupPanelView(string theme, string styleKey, string defaultStyleKey, ViewModelBase viewModel) : base(theme, styleKey, defaultStyleKey)
        {
            // InitialiseView runs first, so the click handler and fixed size are set before the
            // popup is built around this button.
            InitialiseView();
            Initialise(viewModel);
        }
        #endregion

        #region Properties

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                // Alpha is reset to fully opaque on every set, whether the button is being enabled
                // or disabled.
                this.AlphaValue = (nfloat)1.0;
            }
        }
        #endregion

        #region Methods

        public void OnClick()
        {
            // The null-conditional call makes this a no-op if no presenter exists.
            popupPresenter?.OnDismissClick();
        }
        #endregion

        #region Event handlers

        private void Presenter_Resized(CGSize value)
        {
            // The value argument is ignored. If the first subview is not a ThemedStackView, the
            // height keeps its previous value, which is 100 at first.
            double panelHeight = 0;
            NSView first = content.Subviews.FirstOrDefault();
            if (first is ThemedStackView stackPanel)
            {
                // Each row adds its fitting height plus 1 plus the spacing. For example, three
                // rows of 20 with spacing 4 give 3 × 25 = 75.
                panelHeight += stackPanel.ArrangedSubviews.Sum((NSView x) => (double)(x.FittingSize.Height + 1 + stackPanel.Spacing));
                // Clamped to 10..400: ten rows of 50 with spacing 4 sum to 550 and become 400, and
                // an empty stack gives 0, which becomes 10.
                popupHeight.Constant = (nfloat)Math.Max(Math.Min(panelHeight, 400), 10);
            }
        }

        private void Click(object sender, EventArgs e)
        {
            // No null check here; this relies on Initialise having created the presenter during
            // construction.
            popupPresenter.OnParentClick();
        }
        #endregion

        #region Protected virtual methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler attached in InitialiseView.
                Clicked -= new EventHandler(Click);
                this.compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Private methods

        #region Initialisation

        private void InitialiseView()
        {
            this.TranslatesAutoresizingMaskIntoConstraints = false;
            this.ImageScaling = NSImageScale.ProportionallyUpOrDown;
            this.ImagePosition = NSCellImagePosition.ImageLeft;
            this.ImageWidth = 16;
            this.ImageHeight = 16;
            this.BorderWidth = 1;
            this.BackgroundTheme = ThemeArgs.ColourWindowBackground;
            this.Font = AppFonts.SystemFont;
            this.AlternateFont = AppFonts.SystemFontExtraLarge;
            this.BorderTheme = ThemeArgs.ColourWindowBorder;
            // The button is fixed at 96 by 24 points.
            AddConstraints(new NSLayoutConstraint[2]
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 96),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 24)
            });
            Clicked += new EventHandler(Click);
        }

        private void Initialise(ViewModelBase viewModel)
        {
            ThemedScrollView scrollView = null;
            // The located view must be an NSView; otherwise content is null and the next line
            // throws.
            content = ViewLocator.CreateView(viewModel.GetType(), (object)viewModel) as NSView;
            content.TranslatesAutoresizingMaskIntoConstraints = false;
            compositeDisposable.Add(content);
            ResizableView panelView = new ResizableView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            panelView.AddSubview(content);
            // Pinning content to all four edges makes the panel take its size from the content.
            panelView.AddConstraints(new NSLayoutConstraint[4]
            {
                NSLayoutConstraint.Create(content, NSLayoutAttribute.Top, NSLayoutRelation.Equal, panelView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(content, NSLayoutAttribute.Left, NSLayoutRelation.Equal, panelView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(content, NSLayoutAttribute.Right, NSLayoutRelation.Equal, panelView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(content, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, panelView, NSLayoutAttribute.Bottom, 1, 0)
            });
            compositeDisposable.Add(panelView);
            scrollView = new ThemedScrollView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                DocumentView = panelView,
                Theme = ThemeArgs.ColourWindowBackground
            };
            scrollView.FrameSizeChanged += Presenter_Resized;
            // Pairs the subscription with its removal, so disposing also detaches the handler.
            compositeDisposable.Add(Disposable.Create(delegate
            {
                scrollView.FrameSizeChanged -= Presenter_Resized;
            }));
            compositeDisposable.Add(scrollView);
            popupHeight = NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 100);
            // The scroll view is 250 wide, and the panel width follows it, so only vertical
            // scrolling can occur.
            scrollView.AddConstraints(new NSLayoutConstraint[3]
            {
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 250),
                popupHeight,
                NSLayoutConstraint.Create(panelView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Width, 1, 0)
            });
            // The anchor ties both popup positions to this button.
            PopupParentAnchor parent = new PopupParentAnchor(this);
            MacPopupSettings settings = new MacPopupSettings
            {
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(parent, 0)
                    {
                        // The first position puts the popup's top-left 1 point from the button's
                        // bottom-left; the second centres it on the button.
                        ParentRelation = PopupRelation.BottomLeft,
                        ChildRelation = PopupRelation.TopLeft,
                        Offset = 1
                    },
                    new PopupPosition(parent, 0)
                    {
                        ParentRelation = PopupRelation.Centre,
                        ChildRelation = PopupRelation.Centre
                    }
                },
                ClosePopsDown = true,
                HasTitleBar = false,
                CanPopOut = false,
                CanLock = false
            };
            // The factory returns the same scroll view captured above.
            popupPresenter = new MacPopupWindowManager(settings, () => scrollView);
            compositeDisposable.Add(popupPresenter);
        }
        #endregion
        #endregion
    }
}
