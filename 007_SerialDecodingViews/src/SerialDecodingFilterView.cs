/*
 * Builds the compact row view for one serial-decoding table filter, plus a popover for editing
 * that filter's column, operator and query. SetUpArgsOptionsView builds the popover content and
 * SetUpNameLabel builds the clickable name and delete control. Invalidate then binds both to the
 * item view model, so it must run after them. Clicking the name opens the popover. Pressing
 * Update, or any query edit, runs the view model's Update command and closes it. Every
 * subscription, handler unhook and most created views go into one CompositeDisposable, which is
 * released only from Dispose(true).
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;

namespace SerialDecodingViews
{
    /// <summary>
    /// Row view for one filter item, owning its popover editor and all bindings to
    /// SerialDecodingTableFilterItemViewModel.
    /// </summary>
    internal sealed class SerialDecodingFilterView : NSView
	{
		private readonly SerialDecodingTableFilterItemViewModel serialDecodingTableFilterItemViewModel;
		/// <summary>
		/// Fixed popover content size; the container is pinned to exactly argsContainerWidth by
		/// argsContainerHeight.
		/// </summary>
		private readonly int argsContainerWidth = ConstantTable.a(98);
		private readonly int argsContainerHeight = ConstantTable.a(65);
		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
		/// <summary>
		/// Collects subscriptions, event unhook actions and owned views so one Dispose call tears
		/// them all down.
		/// </summary>
		private readonly CompositeDisposable disposable = new();
		private EllipsizedLabel nameLabel;
		private StepperView deleteIcon;
		private NSView filterArgsContainer;
		private NSPopover argsOptionsView;
		private ThemedButton3 updateButton;
		private QuerySetupView querySetupView;

		/// <summary>
		/// The order matters: both setup methods create the buttons that Invalidate binds to, so
		/// Invalidate must come after them. The view model's own Invalidate runs last, after the
		/// bindings exist, so whatever it raises reaches them.
		/// </summary>
		public SerialDecodingFilterView(SerialDecodingTableFilterItemViewModel viewModel)
		{
			serialDecodingTableFilterItemViewModel = viewModel;

			SetUpArgsOptionsView();
			SetUpNameLabel();
			Invalidate();
			serialDecodingTableFilterItemViewModel.Invalidate();
		}

		/// <summary>
		/// Builds the visible part of the row: a single-line ellipsized name inside a transparent
		/// button, wrapped in a StepperView whose right button serves as the delete control.
		/// </summary>
		private void SetUpNameLabel()
		{
			nameLabel = new EllipsizedLabel(AppFonts.SystemFont, (float)AppFonts.SystemFont.PointSize)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				UsesSingleLineMode = true,
				MaximumNumberOfLines = 1,
				MaxWidth = ConstantTable.a(100)
			};
			disposable.Add(nameLabel);

			// The transparent, untitled button makes the whole name area clickable without drawing
			// button chrome over the label.
			ThemedButton3 overlayButton = new()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true,
				Title = string.Empty
			};
			overlayButton.AddSubview(nameLabel);
			overlayButton.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, overlayButton, NSLayoutAttribute.Left, 1, 2),
				NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, overlayButton, NSLayoutAttribute.Top, 1, 2),
				NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, overlayButton, NSLayoutAttribute.Right, 1, ConstantTable.a(76)),
				NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, overlayButton, NSLayoutAttribute.Bottom, 1, ConstantTable.a(76))
			});
			overlayButton.Clicked += ShowArgsView;
			disposable.Add(overlayButton);
			// Removes the Clicked handler when the composite is disposed, so the button no longer
			// calls back into this view.
			disposable.Add(Disposable.Create(() => { overlayButton.Clicked -= ShowArgsView; }));

			// The stepper wraps overlayButton, so the name and the delete button sit in one
			// control that fills this view.
			deleteIcon = new StepperView(overlayButton, true, false, false, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = 25,
				StepsOnScrollWheel = false
			};
			deleteIcon.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			deleteIcon.RightButton.Title = string.Empty;
			deleteIcon.RightButton.ImageSize = new CGSize(ConstantTable.c(8), ConstantTable.c(19));
			deleteIcon.RightButton.IconHighlighted = false;
			deleteIcon.RightButton.IconName = "IconsImages.Measurements_Delete_alpha_48x64";
			disposable.Add(deleteIcon);
			AddSubview(deleteIcon);

			// Pins the stepper to all four edges, fixes the row height at 22 and only caps the
			// width, so the row can shrink to fit a short name.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(deleteIcon, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(deleteIcon, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(deleteIcon, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(deleteIcon, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.LessThanOrEqual, 1, ConstantTable.a(101)),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
			});
		}

		/// <summary>
		/// Builds the popover's content: three labelled columns (column, operator, query) plus an
		/// Update button. All of them sit in a fixed-size themed container hosted by a transient
		/// NSPopover.
		/// </summary>
		private void SetUpArgsOptionsView()
		{
			filterArgsContainer = new ThemedView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge,
				BorderWidth = 1,
				DrawsBackground = true,
				BackgroundTheme = (ThemeArgs)10,
				BorderTheme = (ThemeArgs)8
			};
			disposable.Add(filterArgsContainer);

			ThemedTextField2 fieldLabel = new()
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
			disposable.Add(fieldLabel.Localize("SerialDecoding.FilterField"));
			disposable.Add(fieldLabel);
			filterArgsContainer.AddSubview(fieldLabel);

			// The view locator resolves the view from the view model's runtime type. It must
			// return an NSView, because the next line sets a property on the result.
			NSView columnSetupView = viewLocator.CreateView(serialDecodingTableFilterItemViewModel.ColumnSetupViewModel.GetType(), serialDecodingTableFilterItemViewModel.ColumnSetupViewModel) as NSView;
			columnSetupView.TranslatesAutoresizingMaskIntoConstraints = false;
			disposable.Add(columnSetupView);
			filterArgsContainer.AddSubview(columnSetupView);

			ThemedTextField2 operatorLabel = new()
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
			disposable.Add(operatorLabel.Localize("SerialDecoding.FilterOperator"));
			disposable.Add(operatorLabel);
			filterArgsContainer.AddSubview(operatorLabel);

			NSView operatorSetupView = viewLocator.CreateView(serialDecodingTableFilterItemViewModel.OperatorSetupViewModel.GetType(), serialDecodingTableFilterItemViewModel.OperatorSetupViewModel) as NSView;
			operatorSetupView.TranslatesAutoresizingMaskIntoConstraints = false;
			disposable.Add(operatorSetupView);
			filterArgsContainer.AddSubview(operatorSetupView);

			// The query view is kept in a field, unlike the other editors, because its
			// QueryChanged event is wired here and unwired later in DisconnectQuerySetupView.
			querySetupView = viewLocator.CreateView(serialDecodingTableFilterItemViewModel.QuerySetupViewModel.GetType(), serialDecodingTableFilterItemViewModel.QuerySetupViewModel) as QuerySetupView;
			querySetupView.TranslatesAutoresizingMaskIntoConstraints = false;
			querySetupView.QueryChanged += OnQueryChanged;
			// The unhook is registered before the view itself, so disposing the composite detaches
			// the handler as part of teardown.
			disposable.Add(Disposable.Create(DisconnectQuerySetupView));
			disposable.Add(querySetupView);
			filterArgsContainer.AddSubview(querySetupView);

			ThemedTextField2 argumentLabel = new()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = false,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont
			};
			disposable.Add(argumentLabel.Localize("SerialDecoding.FilterArgument"));
			disposable.Add(argumentLabel);
			filterArgsContainer.AddSubview(argumentLabel);

			updateButton = new ThemedButton3
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			disposable.Add(updateButton.Localize("SerialDecoding.FilterUpdate"));
			filterArgsContainer.AddSubview(updateButton);
			// Update is the only way, besides a query change, that the popover is closed by this
			// view; Transient behavior also closes it on an outside click.
			updateButton.Clicked += HideArgsView;
			disposable.Add(Disposable.Create(DisconnectUpdateButton));

			// Each editor is 22 high and shares the same bottom offset. Its label sits 10 from the
			// top, is 15 high and is left-aligned with the editor below it. The columns follow one
			// another left to right with a gap of 8, starting 9 from the container's left edge.
			// The Update button takes the remaining space up to the right edge.
			filterArgsContainer.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(filterArgsContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, argsContainerWidth),
				NSLayoutConstraint.Create(filterArgsContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, argsContainerHeight),

				NSLayoutConstraint.Create(columnSetupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Left, 1, 9),
				NSLayoutConstraint.Create(columnSetupView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
				NSLayoutConstraint.Create(columnSetupView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(96)),
				NSLayoutConstraint.Create(columnSetupView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

				NSLayoutConstraint.Create(fieldLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Top, 1, 10),
				NSLayoutConstraint.Create(fieldLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, columnSetupView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(fieldLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, columnSetupView, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
				NSLayoutConstraint.Create(fieldLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, columnSetupView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(fieldLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

				NSLayoutConstraint.Create(operatorSetupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, columnSetupView, NSLayoutAttribute.Right, 1, 8),
				NSLayoutConstraint.Create(operatorSetupView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
				NSLayoutConstraint.Create(operatorSetupView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(9)),
				NSLayoutConstraint.Create(operatorSetupView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

				NSLayoutConstraint.Create(operatorLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Top, 1, 10),
				NSLayoutConstraint.Create(operatorLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, operatorSetupView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(operatorLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, operatorSetupView, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
				NSLayoutConstraint.Create(operatorLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, operatorSetupView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(operatorLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

				NSLayoutConstraint.Create(querySetupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, operatorSetupView, NSLayoutAttribute.Right, 1, 8),
				NSLayoutConstraint.Create(querySetupView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
				NSLayoutConstraint.Create(querySetupView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(96)),
				NSLayoutConstraint.Create(querySetupView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

				NSLayoutConstraint.Create(argumentLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Top, 1, 10),
				NSLayoutConstraint.Create(argumentLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, querySetupView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(argumentLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, querySetupView, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
				NSLayoutConstraint.Create(argumentLabel, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, querySetupView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(argumentLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

				NSLayoutConstraint.Create(updateButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, querySetupView, NSLayoutAttribute.Right, 1, 8),
				NSLayoutConstraint.Create(updateButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Right, 1, ConstantTable.a(81)),
				NSLayoutConstraint.Create(updateButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, filterArgsContainer, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
				NSLayoutConstraint.Create(updateButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(53)),
				NSLayoutConstraint.Create(updateButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
			});

			// NSPopover shows content through a view controller, so the container is wrapped in
			// one here.
			NSViewController viewController = new()
			{
				View = filterArgsContainer
			};
			disposable.Add(viewController);

			argsOptionsView = new()
			{
				Animates = true,
				Behavior = NSPopoverBehavior.Transient
			};
			argsOptionsView.ContentViewController = viewController;
			disposable.Add(argsOptionsView);
		}

		/// <summary>
		/// Raises the update button's click, so any edit to the query takes the same path as
		/// pressing Update.
		/// </summary>
		private void OnQueryChanged(object sender, EventArgs eventArgs)
		{
			updateButton.RaiseClicked();
		}

		/// <summary>
		/// Anchors the popover to this view's full bounds, on its MinY edge.
		/// </summary>
		private void ShowArgsView(object o, EventArgs eventArgs)
		{
			argsOptionsView.Show(Bounds, this, NSRectEdge.MinYEdge);
		}

		/// <summary>
		/// Runs the view model's Update command with a null parameter before closing the popover,
		/// so the filter is updated even though the editor is already gone.
		/// </summary>
		private void HideArgsView(object o, EventArgs eventArgs)
		{
			serialDecodingTableFilterItemViewModel.Update.Execute(null);
			argsOptionsView.Close();
		}

		/// <summary>
		/// Wires the view model to the controls. The Name changes go to SetNameLabel, the Delete
		/// command to the stepper's right button and the Update command to the update button. A
		/// culture change relabels the name. Each binding goes into the composite for teardown.
		/// </summary>
		private void Invalidate()
		{
			disposable.Add(serialDecodingTableFilterItemViewModel.AttachMethodUp(() => serialDecodingTableFilterItemViewModel.Name, SetNameLabel));
			disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(deleteIcon.RightButton, serialDecodingTableFilterItemViewModel.Delete));
			disposable.Add(updateButton.AttachObserver(serialDecodingTableFilterItemViewModel.Update));
			disposable.Add(localizer.CultureChanged.Subscribe(SetFilterOptionsTexts));
		}

		/// <summary>
		/// Formats a name of exactly three parts split on the separator character from
		/// ConstantTable.a(61). The middle part is trimmed and looked up as a localized operator.
		/// Any other part count, including a name without that separator, is shown unchanged.
		/// </summary>
		private void SetNameLabel(string name)
		{
			string[] nameParts = name.Split((char)ConstantTable.a(61), StringSplitOptions.None);
			if (nameParts.Length != 3)
			{
				nameLabel.StringValue = name;
				return;
			}

			// For example, parts "Col", " eq ", "5" become "Col", the string found under
			// "SerialDecoding.FilterOperators.eq", and "5". The outer parts are not trimmed, so
			// their spaces stay in the result.
			nameParts[1] = localizer.GetString("SerialDecoding.FilterOperators." + nameParts[1].Trim());
			// The parts are joined with " : " rather than the original separator, so the displayed
			// text no longer matches Name.
			nameLabel.StringValue = string.Join(" : ", nameParts);
		}

		/// <summary>
		/// Managed resources are released only on an explicit dispose; the finalizer path
		/// (disposing false) goes straight to the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}

		private void DisconnectQuerySetupView()
		{
			querySetupView.QueryChanged -= OnQueryChanged;
		}

		private void DisconnectUpdateButton()
		{
			updateButton.Clicked -= HideArgsView;
		}

		/// <summary>
		/// The culture argument is not used. The name is rebuilt from the current Name so its
		/// operator part is looked up again in the new language.
		/// </summary>
		private void SetFilterOptionsTexts(CultureInfo c)
		{
			SetNameLabel(serialDecodingTableFilterItemViewModel.Name);
		}
	}
}
