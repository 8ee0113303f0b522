/*
 * Builds a login panel shown while no user is signed in. It is a rounded header view holding a
 * title row with a help button, labelled username and password boxes, a login button and a
 * register link, all placed with Auto Layout constraints. The constructor runs a fixed sequence:
 * create the views, constrain them, localize their texts, then bind them to the
 * AuthControlLoggedOutViewModel, and finally ask the view model to Invalidate. The username is
 * bound two-way through a factory helper, while the password flows only from the secure field into
 * the view model on each change event. Views, bindings and handler detachments are gathered in one
 * CompositeDisposable, which Dispose releases.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.WaveformLibrary;

namespace SerialDecodingViews
{
    /// <summary>
    /// The whole view tree is built and wired in the constructor, so an instance is usable as soon
    /// as it exists and needs no later setup call. Disposing it with disposing set to true is what
    /// releases the view model subscriptions and event handlers gathered during construction.
    /// </summary>
    public class LoggedOutAuthView : NSView
    {
        //  Private data

        private readonly AuthControlLoggedOutViewModel    _viewModel;

        /// <summary>
        /// Collects views, property bindings, the command binding and the handler removals made in
        /// SetupBindings, and is disposed once in Dispose. Anything created later that must be
        /// released with the panel should be added here too.
        /// </summary>
        private readonly CompositeDisposable              _disposable = new CompositeDisposable();
        
        /// <summary>
        /// Holds the title row: the title label on the left and the help button to its right.
        /// Dispose walks its arranged views to detach them before the disposables run.
        /// </summary>
        private NSStackView              _vStackView;

        /// <summary>
        /// Created directly rather than through ControlFactory, so it is not passed _disposable. It
        /// lives inside _passwordField, which supplies its visible frame and validity border.
        /// </summary>
        private NSSecureTextField        _passwordTextField;

        /// <summary>
        /// Created with its enabled state taken from the view model, then kept in step by
        /// OnLoginEnabledChanged.
        /// </summary>
        private ThemedButton3            _loginButton;
        private ThemedTextField2         _titleField;
        private InfoPopoverButton        _helpTarget;

        /// <summary>
        /// Clicking it runs the view model's RegisterCommand through OnRegisterClicked.
        /// </summary>
        private ThemedLinkField _registerControl;


        /// <summary>
        /// Container views that frame the text boxes, so their borders can show validity separately
        /// from the text controls themselves.
        /// </summary>
        private ThemedView       _usernameField;
        private ThemedView       _passwordField;

        /// <summary>
        /// Static captions above each box, filled in by SetupLocalization.
        /// </summary>
        private ThemedTextField2 _usernameLabel;
        private ThemedTextField2 _passwordLabel;
        /// <summary>
        /// Editable username box, although its type is ThemedTextField2 like the captions. It sits
        /// inside _usernameField and is bound two-way to the view model's Username.
        /// </summary>
        private ThemedTextField2 _usernameTextField;

        /// <summary>
        /// Root of the panel's content: every other control is laid out within it, and it is pinned
        /// to all four edges of this view, so its content height also sets this view's height.
        /// </summary>
        private ThemedView       _headerView;

        //  Public methods

        public LoggedOutAuthView( AuthControlLoggedOutViewModel viewModel )
        {
            // Stored before the build steps because CreateViews already reads IsLoginEnabled from
            // it, and a null view model would fail there.
            _viewModel = viewModel;

            // Must come first: MakeConstraints, SetupLocalization and SetupBindings all
            // dereference the fields this step assigns, and would throw on null otherwise.
            CreateViews();

            // Runs after every view has a superview, because AppKit requires the items of a
            // constraint to share the view the constraint is added to, or one of its ancestors.
            MakeConstraints();

            SetupLocalization();

            // Bindings are attached only after the controls exist and have their localized texts.
            SetupBindings();

            // Called last, so any change notifications it raises already have the subscriptions
            // from SetupBindings listening.
            _viewModel.Invalidate();
        }


        /// <summary>
        /// When the panel is hidden, a typed password is discarded only if no username was entered.
        /// The cases: password "abc" with username empty clears the password; password "abc" with
        /// username "ann" keeps both; an empty password is left as is whatever the username.
        /// </summary>
        public override void ViewDidHide()
        {
            if ( !string.IsNullOrEmpty( _passwordTextField.StringValue )
                 && string.IsNullOrEmpty( _usernameTextField.StringValue ) )
            {
                // Only the field's text is reset here; the view model's Password is written solely
                // by _fieldChanged.
                _passwordTextField.StringValue = string.Empty;
            }

            // The base call runs in every case, after the optional clearing.
            base.ViewDidHide();
        }


        //  From NSObject
        protected override void Dispose( bool disposing )
        {
            // Managed cleanup happens only on an explicit dispose; the base call below still runs
            // on both paths.
            if ( disposing )
            {
                // Detaches each arranged view from the stack and from its superview, so the title
                // and help button leave the view tree before their disposables are run.
                foreach ( var v in _vStackView.Views )
                {
                    _vStackView.RemoveArrangedSubview( v );
                    v.RemoveFromSuperview();
                }

                // Releases the bindings, detaches the Changed and Clicked handlers added in
                // SetupBindings, and disposes the views that were added to the composite.
                _disposable.Dispose();
            }

            base.Dispose( disposing );
        }


        //  Private methods

        private void CreateViews()
        {            
            // The header is a themed, bordered container with a large corner radius. Autoresizing
            // masks are off so only the constraints from MakeConstraints place it.
            _headerView =
                    new ThemedView
                    {
                        BackgroundTheme                                 = ThemeArgs.PanelBorder,
                        BorderTheme                                  = ThemeArgs.PanelBackground,
                        BorderWidth                                    = 1,
                        CornerRadius                                 = (nfloat)IndicatorStyle.CornerRadiusLarge,
                        TranslatesAutoresizingMaskIntoConstraints = false
                    };

            // Registered so the header is released with the panel.
            _disposable.Add( _headerView );

            // Despite its name, this stack lays its views out side by side. Zero spacing leaves
            // the gap between title and help button to the explicit Left-to-Right constraint in
            // MakeConstraints.
            _vStackView =
                    new NSStackView
                    {
                        Orientation             = NSUserInterfaceLayoutOrientation.Horizontal,
                        Alignment               = NSLayoutAttribute.Left,
                        Distribution            = NSStackViewDistribution.Fill,
                        TranslatesAutoresizingMaskIntoConstraints = false,
                        Spacing = 0
                    };

            // The two strings are resource keys handed to the button: a context help entry and an
            // icon image.
            _helpTarget =
                    new InfoPopoverButton( "ContextHelp.WaveformLibraryAuthenticationRequired", 
                                           "IconsImages.General_InfoButton_alpha_40x40" );

            _disposable.Add( _helpTarget );

            // The factory receives _disposable and _headerView. The title is then placed in the
            // stack, so it ends up inside _headerView through the stack.
            _titleField = ControlFactory.MakeLabel( _disposable, _headerView, false );

            // Arrangement order sets the row: the title comes first and the help button follows to
            // its right.
            _vStackView.AddArrangedSubview( _titleField );
            _vStackView.AddArrangedSubview( _helpTarget );

            // The captions and containers are made with _headerView as their parent. The
            // constraints in MakeConstraints tie them to _headerView, so they must sit within its
            // hierarchy.
            _usernameLabel = ControlFactory.MakeLabel( _disposable, _headerView, false );
            _passwordLabel = ControlFactory.MakeLabel( _disposable, _headerView, false );

            _usernameField = ControlFactory.MakeContainer( _disposable, _headerView );
            _passwordField = ControlFactory.MakeContainer( _disposable, _headerView );

            // The username box is made with its container as parent, so the container's border
            // frames it.
            _usernameTextField = ControlFactory.MakeDefaultTextBox( _disposable, _usernameField );

            // Bezel, border, background and focus ring are all turned off, so the secure field
            // draws only its text and _passwordField draws the frame, matching the factory-made
            // username box. Layer backing is requested on the field itself.
            _passwordTextField =
                    new NSSecureTextField
                    {
                        Bezeled                                   = false,
                        Bordered                                  = false,
                        DrawsBackground                           = false,
                        FocusRingType                             = NSFocusRingType.None,
                        TranslatesAutoresizingMaskIntoConstraints = false,
                        WantsLayer                                = true
                    };

            // The button is made with _headerView as its parent. The 22 is passed to the factory
            // as given; the button's width comes from a constraint, not from this call.
            _loginButton =
                    ControlFactory.MakeButton( _disposable, 
                                               _headerView, 
                                               22, 
                                               false );

            // Seeds the enabled state once at creation. Later changes arrive through the
            // IsLoginEnabled subscription made in SetupBindings.
            _loginButton.Enabled = _viewModel.IsLoginEnabled;

            // The link field gets its text from the given resource key. Editable text attributes
            // and selectability are turned on so its link text can be clicked, and it draws no
            // background of its own.
            _registerControl =
                    new ThemedLinkField( "CommonTerms.WaveformLibaryRegisterForAccount" )
                    {
                        AllowsEditingTextAttributes               = true,
                        DrawsBackground                           = false,
                        Selectable                                = true,
                        TranslatesAutoresizingMaskIntoConstraints = false
                    };

            // Registered for disposal with the panel, alongside the Clicked handler removal added
            // later.
            _disposable.Add( _registerControl );

            // The secure field goes into its container here, because it was not made by the
            // factory with a parent. The stack and register link are placed directly in the
            // header.
            _passwordField.AddSubview( _passwordTextField );
            _headerView.AddSubview( _vStackView );
            _headerView.AddSubview( _registerControl );

            // Only the header is a direct child of this view; every other control lies beneath it.
            AddSubview( _headerView );
        }


        /// <summary>
        /// Builds a single vertical chain inside the header, each step separated by
        /// SpacingMetrics.LeadingInset (written i below): top edge, stack 18, username label 15,
        /// username box 22, password label 15, password box 22, login button, bottom edge. The
        /// login button's top and bottom are both pinned, so header height = 7i + 92 + button
        /// height, where 92 = 18 + 15 + 22 + 15 + 22. The title is 15 tall with its bottom on the
        /// stack's bottom, so it sits 3 points below the stack's 18-point top. The help button
        /// fills the stack's full height. The register link is 22 tall, its bottom 2 points above
        /// the header's bottom, and it spans from the login button's right edge plus i to the
        /// header's right edge minus i. The login button is ten points narrower than
        /// LayoutMetrics.ControlSpacing. In the password box, the secure field is inset 2 at the
        /// top and i on the left, flush right and bottom, so it is 20 of the box's 22 points tall.
        /// </summary>
        private void MakeConstraints()
        {
            // _vStackView
            _vStackView.AddConstraints( new[]
                                        {
                                            NSLayoutConstraint.Create( _titleField,
                                                                       NSLayoutAttribute.Bottom,
                                                                       NSLayoutRelation.Equal,
                                                                       _vStackView,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       0.0f ),
                                            NSLayoutConstraint.Create( _titleField,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       15.0f ),
                                            NSLayoutConstraint.Create( _helpTarget,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _vStackView,
                                                                       NSLayoutAttribute.Top,
                                                                       1.0f,
                                                                       0.0f ),
                                            NSLayoutConstraint.Create( _helpTarget,
                                                                       NSLayoutAttribute.Bottom,
                                                                       NSLayoutRelation.Equal,
                                                                       _vStackView,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       0.0f ),
                                            NSLayoutConstraint.Create( _helpTarget,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _titleField,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset )
                                        } );

            // _headerView in this
            AddConstraints( new[]
                            {
                                NSLayoutConstraint.Create( _headerView,
                                                           NSLayoutAttribute.Top,
                                                           NSLayoutRelation.Equal,
                                                           this,
                                                           NSLayoutAttribute.Top,
                                                           1.0f,
                                                           0.0f ),
                                NSLayoutConstraint.Create( _headerView,
                                                           NSLayoutAttribute.Left,
                                                           NSLayoutRelation.Equal,
                                                           this,
                                                           NSLayoutAttribute.Left,
                                                           1.0f,
                                                           0.0f ),
                                NSLayoutConstraint.Create( _headerView,
                                                           NSLayoutAttribute.Right,
                                                           NSLayoutRelation.Equal,
                                                           this,
                                                           NSLayoutAttribute.Right,
                                                           1.0f,
                                                           0.0f ),
                                NSLayoutConstraint.Create( _headerView,
                                                           NSLayoutAttribute.Bottom,
                                                           NSLayoutRelation.Equal,
                                                           this,
                                                           NSLayoutAttribute.Bottom,
                                                           1.0f,
                                                           0.0f )
                            } );

            // _headerView
            _headerView.AddConstraints( new[]
                                        {
                                            NSLayoutConstraint.Create( _vStackView,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Top,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _vStackView,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Left,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _vStackView,
                                                                       NSLayoutAttribute.Right,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _vStackView,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       18.0f ),

                                            NSLayoutConstraint.Create( _usernameLabel,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _titleField,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _usernameLabel,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Left,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _usernameLabel,
                                                                       NSLayoutAttribute.Right,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _usernameLabel,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       15.0f ),

                                            NSLayoutConstraint.Create( _usernameField,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _usernameLabel,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _usernameField,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Left,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _usernameField,
                                                                       NSLayoutAttribute.Right,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _usernameField,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       22.0f ),

                                            NSLayoutConstraint.Create( _passwordLabel,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _usernameField,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _passwordLabel,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Left,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _passwordLabel,
                                                                       NSLayoutAttribute.Right,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _passwordLabel,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       15.0f ),

                                            NSLayoutConstraint.Create( _passwordField,
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _passwordLabel,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _passwordField,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Left,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _passwordField,
                                                                       NSLayoutAttribute.Right,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _passwordField,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       22.0f ),

                                            NSLayoutConstraint.Create( _loginButton, 
                                                                       NSLayoutAttribute.Top,
                                                                       NSLayoutRelation.Equal,
                                                                       _passwordField,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _loginButton,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Left,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _loginButton,
                                                                       NSLayoutAttribute.Bottom,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _loginButton,
                                                                       NSLayoutAttribute.Width,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       LayoutMetrics.ControlSpacing - 10 ),

                                            NSLayoutConstraint.Create( _registerControl,
                                                                       NSLayoutAttribute.Height,
                                                                       NSLayoutRelation.Equal,
                                                                       1.0f,
                                                                       22.0f ),
                                            NSLayoutConstraint.Create( _registerControl,
                                                                       NSLayoutAttribute.Left,
                                                                       NSLayoutRelation.Equal,
                                                                       _loginButton,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       SpacingMetrics.LeadingInset ),
                                            NSLayoutConstraint.Create( _registerControl,
                                                                       NSLayoutAttribute.Bottom,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Bottom,
                                                                       1.0f,
                                                                       -2.0f ),
                                            NSLayoutConstraint.Create( _registerControl,
                                                                       NSLayoutAttribute.Right,
                                                                       NSLayoutRelation.Equal,
                                                                       _headerView,
                                                                       NSLayoutAttribute.Right,
                                                                       1.0f,
                                                                       -SpacingMetrics.LeadingInset )
                                        } );

            // _passwordField
            _passwordField.AddConstraints( new[]
                                           {
                                               NSLayoutConstraint.Create( _passwordTextField,
                                                                          NSLayoutAttribute.Top,
                                                                          NSLayoutRelation.Equal,
                                                                          _passwordField,
                                                                          NSLayoutAttribute.Top,
                                                                          1.0f,
                                                                          2.0f ),
                                               NSLayoutConstraint.Create( _passwordTextField,
                                                                          NSLayoutAttribute.Left,
                                                                          NSLayoutRelation.Equal,
                                                                          _passwordField,
                                                                          NSLayoutAttribute.Left,
                                                                          1.0f,
                                                                          SpacingMetrics.LeadingInset ),
                                               NSLayoutConstraint.Create( _passwordTextField,
                                                                          NSLayoutAttribute.Right,
                                                                          NSLayoutRelation.Equal,
                                                                          _passwordField,
                                                                          NSLayoutAttribute.Right,
                                                                          1.0f,
                                                                          0.0f ),
                                               NSLayoutConstraint.Create( _passwordTextField,
                                                                          NSLayoutAttribute.Bottom,
                                                                          NSLayoutRelation.Equal,
                                                                          _passwordField,
                                                                          NSLayoutAttribute.Bottom,
                                                                          1.0f,
                                                                          0.0f )
                                           } );
        }


        /// <summary>
        /// Each call ties a control's text to a resource key, passing _disposable. It must run
        /// after CreateViews, since it dereferences the created fields.
        /// </summary>
        private void SetupLocalization()
        {
            ControlFactory.LocalizeTextField( _titleField, "CommonTerms.WaveformLibraryHeading", _disposable );
            ControlFactory.LocalizeTextField( _usernameLabel, "CommonTerms.WaveformLibraryUsername", _disposable );
            ControlFactory.LocalizeTextField( _passwordLabel, "CommonTerms.WaveformLibraryPassword", _disposable );
            ControlFactory.LocalizeButton( _loginButton, "CommonTerms.WaveformLibraryLogin", _disposable );
        }


        /// <summary>
        /// Runs on each Changed event from the secure field and copies its whole text into the view
        /// model. This is the only path by which Password is written from this view, so the
        /// password flows one way only, from field to view model.
        /// </summary>
        private void _fieldChanged(object sender, EventArgs e) 
        { 
            _viewModel.Password = _passwordTextField.StringValue; 
        }


        /// <summary>
        /// The register link is routed to the view model's command, so this view holds no register
        /// logic itself.
        /// </summary>
        private void OnRegisterClicked()
        {
            // RegisterCommand is executed with a null parameter; it receives no argument from this
            // view.
            _viewModel.RegisterCommand.Execute( null );
        }


        /// <summary>
        /// Wires view model state to the controls and registers each resulting subscription or
        /// handler removal with _disposable, so that Dispose undoes all of it.
        /// </summary>
        private void SetupBindings()
        {
            // Three validity borders: the header follows IsLoginEnabled, and each container
            // follows its own field's validity flag.
            ControlFactory.BindBorderValidity( _viewModel, _headerView, () => _viewModel.IsLoginEnabled, _disposable );
            ControlFactory.BindBorderValidity( _viewModel, _usernameField, () => _viewModel.IsUserNameValid, _disposable );
            ControlFactory.BindBorderValidity( _viewModel, _passwordField, () => _viewModel.IsPasswordValid, _disposable );

            // The same Username expression is passed as both source and target of the two-way
            // binding between the view model and the username box.
            ControlFactory.BindTextBoxTwoWay( _viewModel, _usernameTextField, () => _viewModel.Username, () => _viewModel.Username, _disposable );

            // The password uses a plain event handler instead of a factory binding, so changes
            // pass only from the field to the view model.
            _passwordTextField.Changed += _fieldChanged;

            // Pairs the subscription above with its removal, which runs when _disposable is
            // disposed, so the handler stops firing into the view model after disposal.
            _disposable.Add( System.Reactive.Disposables.Disposable.Create( () => _passwordTextField.Changed -= _fieldChanged ) );

            // Subscribed the same way as the password handler, with its removal registered on the
            // next line.
            _registerControl.Clicked += OnRegisterClicked;

            _disposable.Add( System.Reactive.Disposables.Disposable.Create( () => _registerControl.Clicked -= OnRegisterClicked ) );

            // The login button triggers LoginCommand; the binding's disposable is kept so it is
            // released with the panel.
            _disposable.Add( _loginButton.BindCommand( _viewModel.LoginCommand ) );

            // Subscribes OnLoginEnabledChanged to changes of IsLoginEnabled. The returned
            // subscription is kept so Dispose can end it.
            var loginEnabledSubscription = _viewModel.AttachMethodUp( () => _viewModel.IsLoginEnabled, OnLoginEnabledChanged );

            _disposable.Add( loginEnabledSubscription );
        }

        /// <summary>
        /// Receives each new IsLoginEnabled value and updates the login button's enabled state to
        /// match.
        /// </summary>
        private void OnLoginEnabledChanged( bool isEnabled ) 
        { 
            // Writes only when the state actually differs, so a repeated notification with the
            // same value leaves the button untouched.
            if ( _loginButton.Enabled != isEnabled )
            {
                _loginButton.Enabled = isEnabled; 
            }
        }

    }
}
