namespace Velbebex.Helpers.SerialDecoding
{
    /// <summary>
    /// Resource names of serial decoding, by decoder.
    /// </summary>
    public static class SerialDecodingLocalisations
    {
        /// <summary>
        /// The icon of a protocol's decoder.
        /// </summary>
        public static string GetImageResourceID(string decoderName) => "IconsImages.SerialDecoding_" + decoderName;
    }
}
