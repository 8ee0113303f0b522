using System.Linq;
using AppKit;
using Velbebex.ViewModels.Controls;

namespace SerialDecodingViews
{
    public partial class VehicleDetailsPropertiesView
    {
        /// <summary>
        /// Makes the list box of a list's view model through the view locator; a list box already
        /// laid out is replaced in its place, its constraints moved to the new one.
        /// </summary>
        private void UpdateListBoxView<T>(AutoCompleteListBoxViewModelBase listViewModel, ref T listBox) where T : NSView
        {
            var created = _locator.CreateView(listViewModel.GetType(), new object[] { listViewModel }) as T;
            created.TranslatesAutoresizingMaskIntoConstraints = false;
            _disposables.Add(created);
            var old = listBox;
            listBox = created;
            var parent = old?.Superview;
            if (parent == null)
                return;
            var constraints = parent.Constraints.Where(c => c.FirstItem == old || c.SecondItem == old).ToArray();
            parent.RemoveConstraints(constraints);
            old.RemoveFromSuperview();
            parent.AddSubview(created);
            parent.AddConstraints(constraints.Select(c => NSLayoutConstraint.Create(
                c.FirstItem == old ? created : c.FirstItem, c.FirstAttribute, c.Relation,
                c.SecondItem == old ? created : c.SecondItem, c.SecondAttribute, c.Multiplier, c.Constant)).ToArray());
            old.Dispose();
        }
    }
}
