namespace SerialDecodingViews
{
    /// <summary>
    /// A channel's probes tab, which can bring its selected probe button into view.
    /// </summary>
    public interface IProbesView
    {
        void ScrollToProbeButton(ThemedScrollView view);
    }
}
