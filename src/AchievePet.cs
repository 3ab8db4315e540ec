/// <summary>
/// Declares an empty type with only a parameterless constructor and no state.
/// </summary>
public class AchievePet
{
	public AchievePet()
	{
	}
}
