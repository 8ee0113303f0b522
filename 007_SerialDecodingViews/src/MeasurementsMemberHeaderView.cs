/*
 * Creates the measurements header, giving the base a fixed text key and true.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;

namespace SerialDecodingViews
{
  public class MeasurementsMemberHeaderView : MemberHeaderView
  {
    public MeasurementsMemberHeaderView(MeasurementsMemberHeaderViewModel viewModel) : base(viewModel, "Measurements.Title", true)
    {
    }
  }
}
