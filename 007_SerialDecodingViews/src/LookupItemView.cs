/*
 * A themed button that shows a lookup item's name and runs the view model's ToggleEnabled command.
 * Construction creates a collapse constraint, copies the view model's current state, and then
 * binds so that later changes keep the view in step. The name sets the title, the enabled flag
 * sets the border, and the template-loaded flag drives visibility and the collapse constraint.
 * Every binding is held in one CompositeDisposable, which is released on Dispose.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;

namespace SerialDecodingViews
{
	public class LookupItemView : ThemedButton3
	{
		/// <summary>
		/// Returns a fixed static size, so the title's length does not change the intrinsic size.
		/// </summary>
		public override CoreGraphics.CGSize IntrinsicContentSize
		{
			get
			{
				return LookupItemView.DefaultSize;
			}
		}

		public LookupItemView(Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupItemViewModel viewModel)
		{
			this.viewModel = viewModel;
			// Built before Initialize runs, because UpdateTemplateState adds or removes this
			// constraint.
			this.collapseConstraint = AppKit.NSLayoutConstraint.Create(this, (NSLayoutAttribute)ConstantTable.a(4), (NSLayoutRelation)ConstantTable.a(0), ConstantTable.a(3), ConstantTable.a(0));
			// Initialize applies the current values once, and Bind covers later changes.
			this.Initialize();
			this.Bind();
		}

		private void Initialize()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0;
			this.TextPadding = ConstantTable.c(14);
			this.UpdateTemplateState(this.viewModel.IsTemplateLoaded);
			this.TruncatesTail = ConstantTable.a(3) != 0;
			this.Bordered = this.viewModel.Enabled;
			base.Title = this.viewModel.Name;
			this.UsesSingleLineMode = ConstantTable.a(3) != 0;
			this.IsCompact = ConstantTable.a(3) != 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the command and property bindings, so the view model stops updating
				// this view.
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Bind()
		{
			this.disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<LookupItemView>(this, this.viewModel.ToggleEnabled));
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsTemplateLoaded, new Action<bool>(this.UpdateTemplateState)));
			this.disposables.Add((IDisposable)this.AttachPropertyUp<bool>(this.viewModel, () => this.Bordered, () => this.viewModel.Enabled));
			this.disposables.Add((IDisposable)this.AttachPropertyUp<string>(this.viewModel, () => this.Title, () => this.viewModel.Name));
		}

		/// <summary>
		/// The visibility and the collapse constraint both follow this one flag, and
		/// UpdateConstraints asks for layout to be recomputed after the change.
		/// </summary>
		private void UpdateTemplateState(bool isTemplateLoaded)
		{
			this.Hidden = (isTemplateLoaded ? 1 : 0) == ConstantTable.a(0);
			if (isTemplateLoaded)
			{
				this.RemoveConstraint(this.collapseConstraint);
			}
			else
			{
				this.AddConstraint(this.collapseConstraint);
			}
			this.UpdateConstraints();
		}

		private static readonly CGSize DefaultSize = new CGSize(ConstantTable.c(21), ConstantTable.c(21));

		private readonly SerialDecodingLookupItemViewModel viewModel;

		/// <summary>
		/// Owns every subscription added in Bind.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private readonly NSLayoutConstraint collapseConstraint;
	}
}
