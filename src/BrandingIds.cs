/// <summary>
/// Default icon branding levels (the icons a link or home link falls back to).
/// </summary>
public enum BrandingIcon
{
	BrandingHome = 122,
	BrandingLink = 123
}

public static class BrandingText
{
	public const int Lobby = 310;
}

public static class BrandingFocusButton
{
	public const int SizeIcon = 105;
}

/// <summary>
/// Feature switches, read as branding bools.
/// </summary>
public static class ElsatorFeature
{
	public const int autoReset = 301;
	public const int disableDemo = 302;
	public const int forceUnlit = 303;
	public const int heatmap = 304;
	public const int normalControl = 305;
}
