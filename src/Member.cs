namespace ManagedSteamWrapper
{
	/// <summary>
	/// Only adds a parameterless constructor, so members start out empty.
	/// </summary>
	public class Member : SteamIdWrapper
	{
		public Member()
		{
		}
	}
} /* End of namespace ManagedSteamWrapper */
