namespace SerialDecodingViews
{
    public partial class PulseTimeTriggerView
    {
        /// <summary>
        /// The value entry shows only while the pulse times are in use.
        /// </summary>
        void hideEntry()
        {
            entry.Hidden = !m_vm.IsEnabled;
        }

        /// <summary>
        /// The caption shows only while the second pulse time applies to the condition.
        /// </summary>
        void hideName()
        {
            label.Hidden = !m_vm.IsAvailable;
        }
    }
}
