/*
 * Declares an empty internal class that has no members at all.
 */
namespace vc.cppcli.modopts {
	internal class IsChar8_t {
	}
}
