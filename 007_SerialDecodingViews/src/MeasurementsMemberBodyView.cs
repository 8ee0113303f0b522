/*
 * Passes the measurements body view model to the base body view, unchanged.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;

namespace SerialDecodingViews
{
   public class MeasurementsMemberBodyView : MemberBodyView
   {
      public MeasurementsMemberBodyView(MeasurementsMemberBodyViewModel viewModel) : base(viewModel)
      {
      }
   }
}
