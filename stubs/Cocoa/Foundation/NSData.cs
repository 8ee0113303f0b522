// Stand-in for the macOS framework type Foundation.NSData, headless: it holds its bytes.
namespace Foundation
{
	public partial class NSData : NSObject
	{
		public static NSData FromArray (byte [] buffer)
		{
			return new NSData { Bytes = (byte []) buffer?.Clone () ?? new byte [0] };
		}

		internal byte [] Bytes { get; private set; }
	}
}
