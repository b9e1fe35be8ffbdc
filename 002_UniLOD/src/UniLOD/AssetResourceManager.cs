namespace UniLOD
{
	/// <summary>
	/// The component added by the name "AssetResourceManager"; its behaviour is AssetResourceManagerInternal's.
	/// </summary>
	public class AssetResourceManager : AssetResourceManagerInternal
	{
	}
}
