// A plain stand-in for the event payload of Stan's Assets' event dispatcher; nothing reads it.
namespace UnionAssets.FLE
{
	public class CEvent { }
}
