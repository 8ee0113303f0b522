// Stand-in for the macOS framework type Foundation.NSRange, headless.
namespace Foundation
{
	public partial struct NSRange
	{
		public NSRange (nint start, nint len)
		{
			Location = start;
			Length = len;
		}

		public nint Location { get; set; }

		public nint Length { get; set; }
	}
}
