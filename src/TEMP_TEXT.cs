/*
 * Placeholder texts not yet in the language tables: the title and message of the popup for a
 * locked upgrade tab.
 */
public class TEMP_TEXT
{
	public const string LOCKED = "LOCKED";
	public const string LOCKED_ITEM = "This item is locked.";
}
