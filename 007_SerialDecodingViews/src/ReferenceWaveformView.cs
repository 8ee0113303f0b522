/*
 * Stacks two sections vertically: an add section at the top and a manage section 10 points below
 * it, each built from its own view model through the view locator. The container's bottom edge is
 * pinned to only one section at a time, and IsManageEnabled chooses which. When it is true the
 * bottom follows the manage section; otherwise it follows the add section. The created views and
 * the subscription are disposed together with the container.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace SerialDecodingViews
{
	public class ReferenceWaveformView : ResizableView
	{
		#region Private member variables

		/// <summary>
		/// Resolved at field initialisation, before the constructor body runs, so _createSubviews
		/// can use it.
		/// </summary>
		private readonly IViewLocator _myViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

		private readonly ReferenceWaveformViewModel _myWaveformViewModel;

		private NSView mvAddView;
		private NSView mvManageView;

		/// <summary>
		/// Pins the manage section's bottom to the container's bottom; installed only while
		/// IsManageEnabled is true.
		/// </summary>
		private NSLayoutConstraint[] _myTrailConstraintArray;
		/// <summary>
		/// Pins the add section's bottom to the container's bottom; installed in the other case.
		/// </summary>
		private NSLayoutConstraint[] _myLeadConstraintArray;

		private readonly CompositeDisposable _myDisposables = new CompositeDisposable();

		#endregion

		#region Constructors

		public ReferenceWaveformView(ReferenceWaveformViewModel theWaveformViewModel)
		{
			this._myWaveformViewModel = theWaveformViewModel;

			this._createSubviews();
			this._updateManageView();
			this._myWaveformViewModel.ManageSectionViewModel.Invalidate();
			this._myWaveformViewModel.Invalidate();
		}

		#endregion

		#region Sub - view creation

		private void _createSubviews()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;

			this.mvAddView = this._myViewLocator.CreateView(this._myWaveformViewModel.AddSectionViewModel.GetType(), this._myWaveformViewModel.AddSectionViewModel) as NSView;
			// Adding the created view here ties its disposal to this container's Dispose.
			this._myDisposables.Add(this.mvAddView);

			this.mvManageView = this._myViewLocator.CreateView(this._myWaveformViewModel.ManageSectionViewModel.GetType(), this._myWaveformViewModel.ManageSectionViewModel) as NSView;
			this._myDisposables.Add(this.mvManageView);

			this.AddSubview(this.mvAddView);
			this.AddSubview(mvManageView);

			// Both sections span the full width. The add section starts 10 below the top, and the
			// manage section starts 10 below the add section's bottom.
			var theConstraints = new[]
			{
				NSLayoutConstraint.Create(this.mvAddView,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Top,
					1,
					10),
				NSLayoutConstraint.Create(this.mvAddView,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(this.mvAddView,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(mvManageView,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this.mvAddView,
					NSLayoutAttribute.Bottom,
					1,
					10),
				NSLayoutConstraint.Create(mvManageView,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(mvManageView,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0)
			};

			this._myTrailConstraintArray = new[]
			{
				NSLayoutConstraint.Create(mvManageView,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1,
					0)
			};

			this._myLeadConstraintArray = new[]
			{
				NSLayoutConstraint.Create(this.mvAddView,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1,
					0)
			};

			this.AddConstraints(theConstraints);
			// At first only the lead constraint is installed, so the container's height ends at
			// the add section until the subscription decides otherwise.
			this.AddConstraints(this._myLeadConstraintArray);

			ViewLayoutHelpers.LayoutSubviewsRecursively(this);
		}

		private void _updateManageView()
		{
			this._myDisposables.Add(_myWaveformViewModel.ManageSectionViewModel.AttachMethodUp(
				() => _myWaveformViewModel.ManageSectionViewModel.IsManageEnabled,
				(theIsVisibleFlag) =>
				{
					// Each branch removes the old array before adding the other. The manage
					// section sits 10 below the add section, so both bottoms cannot equal the
					// container's bottom at once.
					if (theIsVisibleFlag)
					{
						RemoveConstraints(_myLeadConstraintArray);
						AddConstraints(_myTrailConstraintArray);
					}
					else
					{
						RemoveConstraints(_myTrailConstraintArray);
						AddConstraints(_myLeadConstraintArray);
					}
				}
				));
		}

		#endregion

		#region Overrided

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes the two section views and the IsManageEnabled subscription.
				this._myDisposables.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
