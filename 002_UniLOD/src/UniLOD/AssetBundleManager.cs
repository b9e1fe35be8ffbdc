namespace UniLOD
{
	/// <summary>
	/// The component added by the name "AssetBundleManager"; its behaviour is AssetBundleManagerInternal's.
	/// </summary>
	public class AssetBundleManager : AssetBundleManagerInternal
	{
	}
}
