namespace EVVENEX.Internal
{
	/// <summary>
	/// Which of the Properties lists a CharacterBehaviour joins in Init: locomotion overrides,
	/// modifiers, or post behaviours.
	/// </summary>
	public enum BehaviourUpdateMode
	{
		Override,
		Modify,
		Post
	}
}
