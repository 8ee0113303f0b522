namespace SerialDecodingViews
{
    public abstract partial class ThemedButton2
    {
        /// <summary>
        /// A width the button keeps: it becomes both the button's width and its least width.
        /// </summary>
        public int FixedWidth
        {
            get => width;
            set
            {
                minimumWidth = value;
                UpdateWidth(value);
            }
        }
    }
}
