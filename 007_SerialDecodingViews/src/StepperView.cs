/*
 * Builds a themed stepper strip: a content view framed by an optional "-" button on the left and
 * "+" button on the right, with an optional "↑" button just left of "+". Both constructors set the
 * width, enabled and scroll-wheel fields, then call Initialize. Initialize creates all three
 * buttons, adds only the requested ones as subviews, and wires Auto Layout constraints that tie
 * the content view's edges to whichever buttons are shown. AddToContainer then pins a caller's
 * control to fill the content view. IsEnabled, ButtonWidth and ScrollWheel later act on the
 * buttons and on width constraints that Initialize stored in fields.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Velbebex.Services;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public class StepperView : ThemedView
    {
        // Child controls
        private ThemeSettingsItem m_LeftButton;
        private ThemeSettingsItem m_CenterButton;
        private ThemeSettingsItem m_RightButton;

        /// <summary>
        /// Backs ContentView; it is assigned once in Initialize and is the parent for every control
        /// passed to AddToContainer.
        /// </summary>
        private NSView m_SplitView;
        private bool m_bEnabled;
        private bool m_bStepsOnScrollWheel;

        // Constraint controls
        private NSLayoutConstraint m_RightButtonASpaceConstraint;
        private NSLayoutConstraint m_CenterButtonASpaceConstraint;
        private NSLayoutConstraint m_LeftButtonASpaceConstraint;
        /// <summary>
        /// The outer buttons are m_nWidth - 4 wide, so 16 at the default of 20. A negative value
        /// means ButtonWidth has removed the width constraints.
        /// </summary>
        private int m_nWidth;

        /// <summary>
        /// The fields must be set before Initialize. It reads IsEnabled, which returns m_bEnabled,
        /// and builds its width constraints from m_nWidth.
        /// </summary>
        public StepperView()
        {
            // Because m_bEnabled is true here, Initialize picks the resting border theme for every
            // new stepper.
            m_nWidth = 20;
            m_bEnabled = true;
            m_bStepsOnScrollWheel = true;

            // With the default arguments the stepper shows the left and right buttons, no centre
            // button, and a border width of 0.
            Initialize();
        }

        /// <summary>
        /// A stepper around the container view, showing the buttons and split the flags name.
        /// </summary>
        public StepperView(NSView container, bool bShowRight, bool bShowLeft, bool bShowCenter, bool bShowSplit)
        {
            m_nWidth = 20;
            m_bEnabled = true;
            m_bStepsOnScrollWheel = true;

            Initialize(bShowRight, bShowLeft, bShowCenter, bShowSplit);
            // A null container leaves the content view empty. AddToContainer is skipped because it
            // sets a property on its argument first and would throw on null.
            if (container != null)
            {
                AddToContainer(container);
            }
        }

        /// <summary>
        /// Every button is created whether or not it is shown, so the button properties,
        /// ScrollWheel and Dispose can use all three later. The show flags only decide which
        /// buttons become subviews and which constraints are installed.
        /// </summary>
        private void Initialize(bool bShowRight = true, bool bShowLeft = true, bool bShowCenter = false, bool bShowSplit = false)
        {
            // The split flag reaches base.BorderWidth as 1 or 0.
            var nOffset = (nfloat)((bShowSplit) ? 1 : 0);
            base.BorderWidth = nOffset;

            if (this.IsEnabled)
            {
                base.BorderTheme = ThemeArgs.HorizontalRanger_RestingColor;
            }
            else
            {
                base.BorderTheme = ThemeArgs.HorizontalRanger_DisabledColor;
            }

            base.BackgroundTheme = ThemeArgs.HorizontalRanger_BackgroundColor;
            this.HoverBackgroundTheme = ThemeArgs.HorizontalRanger_BorderColor;

            // Left button
            this.m_LeftButton = new ThemeSettingsItem()
            {
                Title = "-",
                TranslatesAutoresizingMaskIntoConstraints = false,
                RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
                BorderWidth = 0,
                Font = AppFonts.SystemFontSmall
            };

            if (bShowLeft)
            {
                AddSubview(this.LeftButton);
            }

            // Right button
            this.m_RightButton = new ThemeSettingsItem()
            {
                Title = "+",
                TranslatesAutoresizingMaskIntoConstraints = false,
                RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
                BorderWidth = 0,
                Font = AppFonts.SystemFontSmall
            };
            if (bShowRight)
            {
                AddSubview(this.RightButton);
            }

            // Center button
            this.m_CenterButton = new ThemeSettingsItem()
            {
                Title = "↑",
                TranslatesAutoresizingMaskIntoConstraints = false,
                RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
                BorderWidth = 0,
                Font = AppFonts.SystemFontSmall
            };
            // The centre button is added only when the right button is too, because its
            // constraints anchor it to the right button's left edge.
            if (bShowRight && bShowCenter)
            {
                AddSubview(this.CenterButton);
            }

            // Splitview content
            this.ContentView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Set structure 
            AddSubview(this.ContentView);

            // This is a width-only constraint with no second view, fixing the left button at
            // m_nWidth - 4, which is 16 points by default. It is installed only when the left
            // button is shown.
            m_LeftButtonASpaceConstraint = NSLayoutConstraint.Create(view1: this.LeftButton
                , attribute1: NSLayoutAttribute.Width
                , relation: NSLayoutRelation.Equal
                , multiplier: 1
                , constant: (m_nWidth - 4));

            // This constraint sizes the right button (RightButton), not the centre
            // one. It is m_nWidth - 4, so 16 by default, and ButtonWidth updates it together with
            // the left width.
            m_CenterButtonASpaceConstraint = NSLayoutConstraint.Create(view1: this.RightButton
                , attribute1: NSLayoutAttribute.Width
                , relation: NSLayoutRelation.Equal
                , multiplier: 1
                , constant: (m_nWidth - 4));

            // This constraint sizes the centre button (CenterButton). It is 7
            // narrower than the others, so 9 by default. ButtonWidth never changes it, so it stays
            // at the width present during Initialize.
            m_RightButtonASpaceConstraint = NSLayoutConstraint.Create(view1: this.CenterButton
                , attribute1: NSLayoutAttribute.Width
                , relation: NSLayoutRelation.Equal
                , multiplier: 1
                , constant: (m_nWidth - 4 - 7));

            // The left button is inset 2 points from the stepper's top, left and bottom. The
            // content view starts directly at its right edge.
            if (bShowLeft)
            {
                AddConstraints(new NSLayoutConstraint[]
                {
                // Left button
                NSLayoutConstraint.Create(view1: this.LeftButton
                , attribute1: NSLayoutAttribute.Top
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Top
                , multiplier: 1
                , constant: 2),

                NSLayoutConstraint.Create(view1: this.LeftButton
                , attribute1: NSLayoutAttribute.Left
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Left
                , multiplier: 1
                , constant: 2),

                NSLayoutConstraint.Create(view1: this.LeftButton
                , attribute1: NSLayoutAttribute.Bottom
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Bottom
                , multiplier: 1
                , constant: -2),

                NSLayoutConstraint.Create(view1: this.ContentView
                , attribute1: NSLayoutAttribute.Left
                , relation: NSLayoutRelation.Equal
                , view2: this.LeftButton
                , attribute2: NSLayoutAttribute.Right
                , multiplier: 1
                , constant: 0),

                m_LeftButtonASpaceConstraint
                });
            }
            else
            {
                // Without a left button, the content view starts flush with the stepper's left
                // edge, with no 2-point inset.
                AddConstraint(NSLayoutConstraint.Create(view1: this.ContentView
                    , attribute1: NSLayoutAttribute.Left
                    , relation: NSLayoutRelation.Equal
                    , view2: this
                    , attribute2: NSLayoutAttribute.Left
                    , multiplier: 1
                    , constant: 0));
            }

            // The content view always spans the full height with no inset, unlike the buttons,
            // which are inset 2 points top and bottom.
            this.AddConstraints(new NSLayoutConstraint[]
            {
                // Div container 
                NSLayoutConstraint.Create(view1: this.ContentView
                , attribute1: NSLayoutAttribute.Top
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Top
                , multiplier: 1
                , constant: 0),

                NSLayoutConstraint.Create(view1: this.ContentView
                , attribute1: NSLayoutAttribute.Bottom
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Bottom
                , multiplier: 1
                , constant: 0),
            });

            // Without a right button, the content view runs to the stepper's right edge. The
            // return skips the centre and right constraints, so neither of their width constraints
            // is installed, even if bShowCenter was true.
            if (!bShowRight)
            {
                AddConstraint(NSLayoutConstraint.Create(view1: this.ContentView
                    , attribute1: NSLayoutAttribute.Right
                    , relation: NSLayoutRelation.Equal
                    , view2: this
                    , attribute2: NSLayoutAttribute.Right
                    , multiplier: 1
                    , constant: 0));
                return;
            }

            // Reaching here means bShowRight is true, so the centre button was added as a subview
            // above. It sits 2 points left of the right button, and the content view ends at its
            // left edge.
            if (bShowCenter)
            {
                AddConstraints(new NSLayoutConstraint[]
                {
                // Center button
                NSLayoutConstraint.Create(view1: this.CenterButton
                , attribute1: NSLayoutAttribute.Top
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Top
                , multiplier: 1
                , constant: 2),

                NSLayoutConstraint.Create(view1: this.CenterButton
                , attribute1: NSLayoutAttribute.Right
                , relation: NSLayoutRelation.Equal
                , view2: this.RightButton
                , attribute2: NSLayoutAttribute.Left
                , multiplier: 1
                , constant: -2),

                NSLayoutConstraint.Create(view1: this.CenterButton
                , attribute1: NSLayoutAttribute.Bottom
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Bottom
                , multiplier: 1
                , constant: -2),

                m_RightButtonASpaceConstraint,

                NSLayoutConstraint.Create(view1: this.ContentView
                , attribute1: NSLayoutAttribute.Right
                , relation: NSLayoutRelation.Equal
                , view2: this.CenterButton
                , attribute2: NSLayoutAttribute.Left
                , multiplier: 1
                , constant: 0)
                });
            }
            else
            {
                // Without a centre button, the content view ends at the right button's left edge.
                AddConstraint(NSLayoutConstraint.Create(view1: this.ContentView
                    , attribute1: NSLayoutAttribute.Right
                    , relation: NSLayoutRelation.Equal
                    , view2: this.RightButton
                    , attribute2: NSLayoutAttribute.Left
                    , multiplier: 1
                    , constant: 0));
            }

            // The right button mirrors the left: it is inset 2 points from the top, right and
            // bottom, and takes its width from m_CenterButtonASpaceConstraint.
            AddConstraints(new NSLayoutConstraint[]
            {
                // Right button
                NSLayoutConstraint.Create(view1: this.RightButton
                , attribute1: NSLayoutAttribute.Top
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Top
                , multiplier: 1
                , constant: 2),

                NSLayoutConstraint.Create(view1: this.RightButton
                , attribute1: NSLayoutAttribute.Right
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Right
                , multiplier: 1
                , constant: -2),

                NSLayoutConstraint.Create(view1: this.RightButton
                , attribute1: NSLayoutAttribute.Bottom
                , relation: NSLayoutRelation.Equal
                , view2: this
                , attribute2: NSLayoutAttribute.Bottom
                , multiplier: 1
                , constant: -2),

                m_CenterButtonASpaceConstraint
            });
        }

        /// <summary>
        /// Pins control to all four edges of the content view with zero inset, so it takes the
        /// content view's full size. A second call adds another control stacked over the first,
        /// each filling the same area. The constraints are installed on ContentView rather than on
        /// the stepper.
        /// </summary>
        public void AddToContainer(NSView control)
        {
            // Autoresizing-mask constraints must be turned off, or they would conflict with the
            // edge constraints added below.
            control.TranslatesAutoresizingMaskIntoConstraints = false;

            // Add control to content area
            this.ContentView.AddSubview(control);

            this.ContentView.AddConstraints(new NSLayoutConstraint[]
            {   
                // Anchor Top
                NSLayoutConstraint.Create(view1: control 
                    , attribute1: NSLayoutAttribute.Top
                    , relation: NSLayoutRelation.Equal
                    , view2: this.ContentView
                    , attribute2: NSLayoutAttribute.Top
                    , multiplier: 1
                    , constant: 0),

                // Anchor Left
                NSLayoutConstraint.Create(view1: control
                    , attribute1: NSLayoutAttribute.Left
                    , relation: NSLayoutRelation.Equal
                    , view2: this.ContentView
                    , attribute2: NSLayoutAttribute.Left
                    , multiplier: 1
                    , constant: 0),

                // Anchor Bottom
                NSLayoutConstraint.Create(view1: control
                    , attribute1: NSLayoutAttribute.Bottom
                    , relation: NSLayoutRelation.Equal
                    , view2: this.ContentView
                    , attribute2: NSLayoutAttribute.Bottom
                    , multiplier: 1
                    , constant: 0),

                // Anchor Right
                NSLayoutConstraint.Create(view1: control
                    , attribute1: NSLayoutAttribute.Right
                    , relation: NSLayoutRelation.Equal
                    , view2: this.ContentView
                    , attribute2: NSLayoutAttribute.Right
                    , multiplier: 1
                    , constant: 0)
            });
        }

        /// <summary>
        /// Redeclared with new and passes straight through to the base hover state.
        /// </summary>
        public new bool IsHovered
        {
            get { return base.IsHovered; }
            set
            {
                base.IsHovered = value;
            }
        }
        public bool IsEnabled
        {
            get { return m_bEnabled; }

            set
            {
                bool bCurrentState = this.m_bEnabled;
                bool bNewState = value;
                
                // Returning on an unchanged value means the subview loop and the border theme only
                // run on a real change.
                if(bCurrentState == bNewState)
                    return;

                m_bEnabled = value;

                // Only direct subviews are visited. Controls placed through AddToContainer sit
                // inside ContentView, so this loop does not reach them.
                foreach (NSControl button in this.Subviews
                    .Where((x) => x is NSControl))
                {
                    button.Enabled = value;
                }

                // This makes the same theme choice as Initialize, kept in step with the new
                // enabled state.
                base.BorderTheme = ((value) ? ThemeArgs.HorizontalRanger_RestingColor : ThemeArgs.HorizontalRanger_DisabledColor);
            }
        }
        /// <summary>
        /// Passes straight through to the base property. Initialize sets the hover background
        /// through this.
        /// </summary>
        public new ThemeArgs HoverBackgroundTheme
        {
            get { return base.HoverBackgroundTheme; }

            set
            {
                base.HoverBackgroundTheme = value;
            }
        }

        /// <summary>
        /// Returns the left button.
        /// </summary>
        /// <value>The left button.</value>
        public ThemeSettingsItem LeftButton
        {
            get
            {
                return this.m_LeftButton;
            }
        }
        
        /// <summary>
        /// Returns the right button.
        /// </summary>
        /// <value>The right button.</value>
        public ThemeSettingsItem RightButton
        {
            get
            {
                return this.m_RightButton;
            }
        }

        /// <summary>
        /// Returns the center button.
        /// </summary>
        /// <value>The center button.</value>
        public ThemeSettingsItem CenterButton
        {
            get
            {
                return this.m_CenterButton;
            }
        }

        /// <summary>
        /// Set once in Initialize. AddToContainer depends on it being non-null.
        /// </summary>
        public NSView ContentView
        {
            get
            {
                return this.m_SplitView;
            }
            private set
            {
                this.m_SplitView = value;
            }
        }

        /// <summary>
        /// This flag is m_bStepsOnScrollWheel. When it is true, ScrollWheel consumes wheel events and
        /// steps the buttons instead of passing them to base.
        /// </summary>
        public bool StepsOnScrollWheel
        {
            get
            {
                return this.m_bStepsOnScrollWheel;
            }
            set
            {
                this.m_bStepsOnScrollWheel = value;
            }
        }

        /// <summary>
        /// The getter returns m_nWidth, the value the outer widths derive from, not the actual
        /// width, which is 4 less.
        /// </summary>
        public int ButtonWidth
        {
            get
            {
                return this.m_nWidth;
            }
            set
            {
                // A negative value removes both outer width constraints. Moving from a negative
                // value back to zero or more re-adds them. Example: going from 20 to -1 removes
                // them and sets their constants to -5; going from -1 to 30 re-adds them with
                // constants of 26.
                if (value < 0)
                {
                    this.RemoveConstraint(constraint: this.m_CenterButtonASpaceConstraint);
                    this.RemoveConstraint(constraint: this.m_LeftButtonASpaceConstraint);
                }
                else if (this.m_nWidth < 0)
                {
                    this.AddConstraint(constraint: this.m_CenterButtonASpaceConstraint);
                    this.AddConstraint(constraint: this.m_LeftButtonASpaceConstraint);
                }

                // m_nWidth is stored here, so the next call's negative check compares against this
                // value.
                this.m_nWidth = value;

                this.m_CenterButtonASpaceConstraint.Constant = (value - 4);
                this.m_LeftButtonASpaceConstraint.Constant = (value - 4);
            }
        }
     
        /// <summary>
        /// When stepping is on, the event is not passed to base. A positive ScrollingDeltaY raises
        /// the right "+" button, and zero or negative raises the left "-" one. A button that was
        /// never added as a subview still exists and is still raised.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            if (m_bStepsOnScrollWheel)
            {
                ThemeSettingsItem button = (theEvent.ScrollingDeltaY > 0) ? this.RightButton : this.LeftButton;
                if (button == null)
                {
                    return;
                }
                button.RaiseClicked();
            }
            else
            {
                base.ScrollWheel(theEvent);
            }
        }

        /// <summary>
        /// Disposes all three buttons, shown or not, since Initialize created each of them, then
        /// lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.RightButton.Dispose();
                this.LeftButton.Dispose();
                this.CenterButton.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
