/*
 * Two text modes, Compact and Indent, with implicit values 0 and 1.
 */
namespace SimpleJSON {
	public enum JSONTextMode
	{
		Compact,
		Indent
	}
}
