namespace SerialDecodingViews
{
    /// <summary>
    /// The sizes the tool buttons are made with. Their values did not come with the code and are
    /// not recovered: like ConstantTable's, each is its type's default.
    /// </summary>
    public partial class InfoButtonView
    {
        protected const int kSidePanelFontSize = default(int);

        protected const int kSidePanelButtonWidth = default(int);

        protected const int kToolbarHeight = default(int);
    }
}
