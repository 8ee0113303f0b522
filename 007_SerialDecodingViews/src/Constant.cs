namespace SerialDecodingViews
{
    /// <summary>
    /// Sizes shared by the side bar views. The values did not come with the code and are not
    /// recovered: like ConstantTable's, each is its type's default.
    /// </summary>
    public static class Constant
    {
        public const float kSideBarFontSize = default(float);
    }
}
