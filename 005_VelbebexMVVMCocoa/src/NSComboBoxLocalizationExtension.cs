/*
 * Binds an NSComboBox two ways to a pair of view-model properties: a list of item keys and the
 * selected key. The combo box shows localized, optionally sorted text from a private data source,
 * while user selections are written back as raw keys. A culture change or a change of the key list
 * rebuilds the data source and restores the selection. A change of the selected key only reselects
 * the item. All view work runs on the main thread, and disposing the returned object ends all
 * three subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reflection;

using AppKit;
using Foundation;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.MVVM.Cocoa
{
	public static class NSComboBoxLocalizationExtension
    {

		#region Extensions to NSComboBox


		#region LocalizeSelection ==============================================

		public static IDisposable LocalizeSelection(this NSComboBox cBox,
													Base.ViewModelBase vm,
													Expression<Func<String>> vmSelectedPropEx,
													Expression<Func<IList<String>>> vmSelectionPropEx,
													String keyFormat = "{0}",
													SortMode sortMode = SortMode.None)
		{
			if (vm == null)
			{
				throw new ArgumentException("vm");
			}

			// Each expression must be a plain property access such as () => vm.Prop; a field or
			// method call yields no PropertyInfo and is rejected here.
			PropertyInfo vmSelectedProp = (vmSelectedPropEx.Body as MemberExpression)?.Member as PropertyInfo;
			if (vmSelectedProp == default(PropertyInfo))
			{
				throw new ArgumentException("vmSelectedProp", vmSelectedPropEx.ToString());
			}
			PropertyInfo vmSelectionProp = (vmSelectionPropEx.Body as MemberExpression)?.Member as PropertyInfo;
			if (vmSelectionProp == default(PropertyInfo))
			{
				throw new ArgumentException("vmSelectionProp", vmSelectionPropEx.ToString());
			}

			var disposable = new CompositeDisposable();

			// Subscribe to any changes to cultureprovider (event) so that when culture changes, the view updates with new selections
			disposable.Add(IoC.VelbebexIoC.Default
								.Resolve<Localizer>("PRESENTATION")
								.CultureChanged
								.Select(_ => _.Name)
								.Merge(vm.WhenPropertyChanged
									.Where(_ => _ == vmSelectionProp.Name))
								.Subscribe((_) =>
				{
					// Runs for a culture change or a change of the key-list property; the emitted
					// string (culture name or property name) is ignored. A null key list leaves
					// the combo box as it is.
					cBox.InvokeOnMainThread(() =>
					{
						var sel = vmSelectionProp.GetValue(vm) as IList<String>;
						var selection = vmSelectedProp.GetValue(vm) as String;
						if (sel != default(IList<String>))
						{
							NSComboBoxLocalizationExtension.Do(cBox, sel, selection, keyFormat, sortMode);
						}
					});
				}));

			// Only reselects, without rebuilding the items, so a key absent from the current list
			// maps to index -1.
			disposable.Add(vm.WhenPropertyChanged
							 .Where(_ => _ == vmSelectedProp.Name)
							 .Subscribe(_ =>
							 {
								 cBox.InvokeOnMainThread(() =>
								 {
									 var s = vmSelectedProp.GetValue(vm) as String;
									 if (s != null)
									 {
										 NSComboBoxLocalizationExtension.Do(cBox, s);
									 }
								 });
							 }));

			// A user pick is mapped from its display row back to the raw key before it is written
			// to the view model; a null result writes nothing.
			disposable.Add(Observable.FromEventPattern(_ => cBox.SelectionChanged += _,
													   _ => cBox.SelectionChanged -= _)
									 .Subscribe(_ =>
				 {
					 cBox.InvokeOnMainThread(() =>
					 {
                         var cb = cBox.DataSource as ComboBoxDataSource;
                         var s = cb?.SelectedItemValue(cBox);
						 if (s != null)
						 {
							 vmSelectedProp.SetValue(vm, s);
						 }
					 });
				 }));

			return disposable;
		}


		#endregion LocalizeSelection ============================================

		#region Do_ (Currently Private) ============================================

		/// <summary>
		/// The passed selection is only a fallback, used when there is no data source yet or
		/// nothing is selected in it.
		/// </summary>
		static void Do (NSComboBox comboBox,
						IList<String> itemKeys,
						String selection,
						String keyFormat = "{0}",
						SortMode sortMode = SortMode.None)
		{
            ComboBoxDataSource dataSource = comboBox.DataSource as ComboBoxDataSource;

            // Keep the current selection when the items are rebuilt
            String selectItem = dataSource?.SelectedItemValue(comboBox) ?? selection;

            // DataSource and ReloadData drive the items only while UsesDataSource is on.
            comboBox.UsesDataSource = true;
            comboBox.DataSource = dataSource = new ComboBoxDataSource(itemKeys, keyFormat, sortMode);
            comboBox.ReloadData();

            NSComboBoxLocalizationExtension.Do(comboBox, selectItem);
        }

        /// <summary>
        /// Turns a raw key into its display row via IndexOfSource; without this data-source type
        /// the selection is left untouched.
        /// </summary>
        static void Do(NSComboBox comboBox,
                       String selectItem)
		{
            var dataSource = comboBox.DataSource as ComboBoxDataSource;
            if (dataSource != null)
            {
                comboBox.SelectItem(dataSource.IndexOfSource(selectItem));
            }
		}


		#endregion Do_ (Currently Private) ============================================


		#region DataSource Impl for DropdownSource property ===================

		/// <summary>
		/// Keeps three lists: source holds the raw keys, localizedSource the display text in key
		/// order, and sortedSource the display text in row order. keySortInformation[i] is the
		/// display row of source[i].
		/// </summary>
		private class ComboBoxDataSource : NSComboBoxDataSource
		{

			#region Ivars


			private readonly IList<String> source;
			private readonly IList<int> keySortInformation = new List<int>();
            private readonly IList<String> localizedSource = new List<string>();

            private readonly List<String> sortedSource;


			#endregion Ivars


			#region Constructors


			public ComboBoxDataSource(IList<String> source, String keyFormat = "{0}", SortMode sortMode = SortMode.None)
			{
				// A copy, so later changes to the view model's list do not alter the rows shown.
				this.source = new List<String>(source);

				// Get the localizer on construction in case there is a new one registered
				var localizer = VelbebexIoC.Default.Resolve<Localizer>("PRESENTATION");

				#region Get Localized items


				Int32 currentIndex = 0;
				foreach (String value in this.source)
				{
					// The key is formatted before lookup, e.g. keyFormat "Color_{0}" with key
					// "Red" looks up "Color_Red".
					String localizedString = localizer.GetObject(String.Format(keyFormat, value)).ToString();
					if (localizedString != default(String))
					{
                        localizedSource.Add(localizedString);
                    }
					else
					{
                        localizedSource.Add(String.Format(keyFormat, value));
                    }
                    // Starts as the identity mapping, which stays correct when no sorting is
                    // applied.
                    this.keySortInformation.Add(currentIndex);
					currentIndex++;
				}


				#endregion Get Localized items

                // Sorting uses the default string comparer on the localized text, not on the keys.
                if (sortMode == SortMode.Alphabetical)
                    this.sortedSource = new List<String>(localizedSource.OrderBy(k => k)).ToList();
                else if (sortMode == SortMode.InverseAlphabetical)
                    this.sortedSource = new List<String>(localizedSource.OrderByDescending(k => k)).ToList();
                else
                    this.sortedSource = new List<String>(this.localizedSource);

                if (sortMode != SortMode.None)
                {
                    currentIndex = 0;
                    foreach (var key in localizedSource)
                    {
                        // E.g. localized ["Red","Blue"] sorted alphabetically gives rows
                        // ["Blue","Red"], so keySortInformation becomes [1,0]. Equal display texts
                        // all map to the first matching row.
                        this.keySortInformation[currentIndex] = this.sortedSource.IndexOf(key);
                        currentIndex++;
                    }
                }
			}


			#endregion Constructors


			#region Overrides


			/// <summary>
			/// Cocoa asks by display row, so the text comes from sortedSource; an out-of-range row
			/// gives null.
			/// </summary>
			public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
				=> NSObject.FromObject(this.ItemAtIndex((int)index));


			/// <summary>
			/// Ignores case under the invariant culture; -1 when no row matches.
			/// </summary>
			public override nint IndexOfItem(NSComboBox comboBox, string value) 
				=> this.sortedSource.FindIndex(
					sortedKey => sortedKey.Equals(value, StringComparison.InvariantCultureIgnoreCase));


			public override nint ItemCount(NSComboBox comboBox) 
				=> this.sortedSource.Count();


			/// <summary>
			/// Returns the first display text that starts with the typed prefix, ignoring case, or
			/// null when none does.
			/// </summary>
			public override string CompletedString(NSComboBox comboBox, string uncompletedString)
				=> sortedSource.Find(_ => _.StartsWith(uncompletedString, StringComparison.InvariantCultureIgnoreCase));


            #endregion Overrides


            public int IndexOfSource(String item)
            {
                // With duplicate keys the first occurrence decides the row.
                return this.source.Contains(item) ? keySortInformation[this.source.IndexOf(item)] : -1;
            }
            public String SourceItemAtIndex(int index)
            {
                if (index < default(int) ||
                    index >= this.sortedSource.Count())
                {
                    return default(String);
                }
                // Goes from row to display text to raw key, so equal display texts resolve to the
                // first key having that text.
                return source[this.localizedSource.IndexOf(sortedSource[index])];
            }
            public int IndexOfItem(String item)
            {
                return this.sortedSource.IndexOf(item);
            }
            public String ItemAtIndex(int index)
            {
                if (index < default(int) ||
                    index >= this.sortedSource.Count())
                {
                    return default(String);
                }
                return sortedSource[index];
            }
            public String SelectedItemValue(NSComboBox box)
            {
                // SelectedIndex is negative when nothing is selected, which yields null.
                if (box.SelectedIndex >= default(int))
                {
                    return this.SourceItemAtIndex((int)box.SelectedIndex);
                }
                return null;
            }
            public String SelectItem(NSComboBox box)
            {
                // Gives the same result as SelectedItemValue and changes no selection.
                if (box.SelectedIndex >= default(int))
                {
                    return this.SourceItemAtIndex((int)box.SelectedIndex);
                }
                return null;
            }
        }


		#endregion DataSource Impl for DropdownSource property

		#endregion Extensions to NSComboBox
	}
}
