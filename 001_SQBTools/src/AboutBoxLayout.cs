/// <summary>
/// What the about box shows about the edition. Automatic picks Standard, Professional, Lite or
/// Licensed from the edition name when the product is activated, and Trial otherwise.
/// </summary>
internal enum AboutBoxLayout
{
	None = 0,
	Standard = 1,
	Professional = 2,
	Lite = 3,
	Trial = 4,
	Licensed = 5,
	Automatic = 6,
	All = 7
}
