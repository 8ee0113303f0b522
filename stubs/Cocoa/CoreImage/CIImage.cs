// Stand-in for the macOS framework type CoreImage.CIImage, headless: the code imports CoreImage but calls none of its
// members, so this type only makes the namespace exist.
namespace CoreImage
{
	public partial class CIImage
	{
	}
}
