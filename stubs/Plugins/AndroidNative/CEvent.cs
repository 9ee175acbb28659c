// A plain stand-in for the event payload of Stan's Assets' event dispatcher; nothing reads it.
namespace LormeVel.FLE
{
	public class CEvent { }
}
