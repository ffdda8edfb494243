/*
 * Three values 0 to 2; Undiscovered aliases Ban, both being 0.
 */
namespace NordeRen.UI.Tollgate
{
	public enum TollgateState
	{
		Ban,
		NotPass,
		Pass,
		Undiscovered = Ban
	}
}
