/*
 * Image view that decodes its image from the byte array assigned to ImageData; assigning null
 * clears it.
 */
using System.IO;
using AppKit;

namespace SerialDecodingViews
{
	public class StreamImageView : NSImageView
	{
		public byte[] ImageData
		{
			get => null;
			set
			{
				if (value == null)
				{
					Image = null;
					return;
				}

				var memoryStream = new MemoryStream(value);
				Image = NSImage.FromStream(memoryStream);
			}
		}
	}
}
