/// <summary>
/// Groups three strings for an item's title, description and list, which the constructor stores
/// unchanged.
/// </summary>
public struct sBundleInfo
{
	public string m_itemTitleKey;
	public string m_itemDescKey;
	public string m_itemListKey;

	public sBundleInfo( string titleKey, string descKey, string listKey )
	{
		this.m_itemTitleKey = titleKey;
		this.m_itemDescKey = descKey;
		this.m_itemListKey = listKey;
	}
}
