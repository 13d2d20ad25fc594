/*
 * A car's look: body kit, body colour, wheel, wheel colour, window tint and spoiler, each an index
 * into its list. A struct, so a costume is copied, never shared.
 */
public struct CarCostume
{
	public int bodyKit;
	public int bodyColor;
	public int wheel;
	public int wheelColor;
	public int windowColor;
	public int spoiler;
}
