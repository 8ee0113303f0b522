/*
 * Builds a trigger-source picker made of a localized caption with a choice grid beneath it, and
 * keeps the grid's enabled state tied to the view model. The constructor runs a fixed order:
 * create and lay out the subviews, attach the bindings, then call Invalidate on the view model.
 * The grid and every binding handle are collected in one CompositeDisposable, which Dispose
 * releases as a unit.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
    public class TriggerAnalogSourceView : ThemedView
    {
        private TriggerAnalogSourceViewModel _ViewModel;
        private ThemedTextField2 _Label_TriggerSource;
        private ChoiceGridView _PopUpButton_TriggerSource;
        /// <summary>
        /// Owns the grid and the binding subscriptions, so one Dispose call tears down all of them.
        /// </summary>
        private readonly CompositeDisposable _Bindings = new CompositeDisposable();

        public TriggerAnalogSourceView(TriggerAnalogSourceViewModel viewModel)
        {
            _ViewModel = viewModel;

            // SetupSubviews must run first because BindElements dereferences the fields it
            // assigns; calling BindElements earlier would throw on null.
            SetupSubviews();
            BindElements();
            // Runs only after the bindings are attached, so anything the view model raises here
            // reaches them.
            _ViewModel.Invalidate();
        }

        void SetupSubviews()
        {
            _Label_TriggerSource = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFont
            };

            AddSubview(_Label_TriggerSource);

            // Each raw source value is turned into a localization key, e.g. a raw value X becomes
            // "Channel.Sources.X"; the list is read through a lambda rather than passed once.
            _PopUpButton_TriggerSource = new ChoiceGridView(
                _ViewModel, () => _ViewModel.TriggerSources, 4, rawValue => $"Channel.Sources.{rawValue}");

            AddSubview(_PopUpButton_TriggerSource);
            // The grid is added to _Bindings so that disposing this view also disposes the grid.
            _Bindings.Add(_PopUpButton_TriggerSource);

            AddConstraints();
        }

        void BindElements()
        {
            _Bindings.Add(_Label_TriggerSource.Localize("Triggers.TriggerSource"));
            // Links the grid's IsActive to the view model's IsAvailable; the returned handle is
            // kept so the link ends when the view is disposed.
            _Bindings.Add(_PopUpButton_TriggerSource.AttachPropertyUp(() => _PopUpButton_TriggerSource.IsActive,
                _ViewModel, () => _ViewModel.IsAvailable));
        }   
            
        void AddConstraints()
        {
            // The label hugs the top and both sides, and the grid sits 5 points below it. Because
            // the grid is also pinned to the bottom, the content determines this view's height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_Label_TriggerSource, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_Label_TriggerSource, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_Label_TriggerSource, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                
                NSLayoutConstraint.Create(_PopUpButton_TriggerSource, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _Label_TriggerSource, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_PopUpButton_TriggerSource, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_PopUpButton_TriggerSource, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_PopUpButton_TriggerSource, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });
        }    
        
        /// <summary>
        /// Managed resources are released only when disposing is true; the base class is always
        /// called last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Bindings.Dispose();
            }
            base.Dispose(disposing);
        }
    }
} // end of namespace SerialDecodingViews
