/*
 * The BITS service's COM class, which BitsUtils creates and casts to IBackgroundCopyManager.
 */
using System.Runtime.InteropServices;
namespace Interop.Bits {
	[ComImport]
	[Guid("4991D34B-80A1-4291-83B6-3328366B9097")]
	class BackgroundCopyManager
	{
	} // end BackgroundCopyManager
}
