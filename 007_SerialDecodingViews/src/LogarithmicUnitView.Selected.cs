namespace SerialDecodingViews
{
    sealed partial class LogarithmicUnitView
    {
        /// <summary>
        /// The two input rows share one place: only the row of the selected unit shows, and
        /// neither does for a unit that takes no reference value.
        /// </summary>
        void ApplySelected()
        {
            _customDbButtons.Hidden = !_viewModel.IsArbitraryDbSelected;
            _dbmButtons.Hidden = !_viewModel.IsDbmSelected;
        }
    }
}
