/*
 * Stands in for the program's hidden string table, which these sources don't hold: every string
 * of the program is looked up here by its id, and this stand-in has none of them, so each lookup
 * gives null.
 */
internal static class StringLookup
{
	internal static string gg(int id)
	{
		return null;
	}
}
