/*
 * Builds an option panel for choosing the spectrum's X-axis scale. It has a localized caption
 * above a CollectionGridView. The grid view is tied to the view model's current scale option and
 * its collection of scale options. It turns each option's text into a display name by prefixing
 * "Spectrum.", the same prefix as the caption key. Unlike the decades panel, this view needs no
 * separate binding step because the grid view receives the view model and both property selectors
 * directly. The caption, its localization subscription and the grid view are collected in
 * _disposable and released when the view is disposed.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Spectrum.Options;

namespace SerialDecodingViews
{
    internal sealed class XAxisScaleOptionView : NSView
    {
        private readonly SpectrumXAxisScaleOptionViewModel _viewModel;
        /// <summary>
        /// Holds the caption, its localization subscription and the grid view, and is disposed only
        /// on an explicit Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public XAxisScaleOptionView(SpectrumXAxisScaleOptionViewModel viewModel)
        {
            this._viewModel = viewModel;

            this.CreateViews();
        }

        private void CreateViews()
        {
            var label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };

            this.AddSubview(label);

            // The subscription is stored so the caption stops following localization changes once
            // the view is disposed.
            this._disposable.Add(label.Localize("Spectrum.XAxisScale"));

            this._disposable.Add(label);

            // The first selector reads the selected option and the second reads the list to show.
            // CreateComboBoxEntryName supplies each entry's name, and the remaining positional
            // arguments are passed as they stand.
            var popUpSelection = new CollectionGridView<SpectrumXAxisScaleOptionViewModel>(this._viewModel,
                                                                                           vm => vm.CurrentScaleOption,
                                                                                           vm => vm.ScaleOptionsCollection,
                                                                                           CreateComboBoxEntryName,
                                                                                           null,
                                                                                           default,
                                                                                           true,
                                                                                           2,
                                                                                           null,
                                                                                           -1,
                                                                                           -1);

            popUpSelection.TranslatesAutoresizingMaskIntoConstraints = false;

            this._disposable.Add(popUpSelection);

            this.AddSubview(popUpSelection);

            // The layout matches the decades panel: a 19-point caption at the top, then the grid
            // view 5 points below it, 22 points tall and pinned to the bottom, giving a
            // 46-point-tall view at full width.
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0F, 0.0F),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0F, 0.0F),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0F, 0.0F),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0F, 19),
                NSLayoutConstraint.Create(popUpSelection, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0F, 0.0F),
                NSLayoutConstraint.Create(popUpSelection, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1.0F, 5),
                NSLayoutConstraint.Create(popUpSelection, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0F, 0.0F),
                NSLayoutConstraint.Create(popUpSelection, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0F, 0.0F),
                NSLayoutConstraint.Create(popUpSelection, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0F, 22)
            });
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class cleans up and the stored disposables
            // are left alone.
            if (disposing)
            {
                this._disposable.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Prefixes the option text, so "Linear" becomes "Spectrum.Linear". A null input becomes
        /// "Spectrum." because string concatenation treats null as empty.
        /// </summary>
        private static string CreateComboBoxEntryName(string x) => "Spectrum." + x;
    }
}
