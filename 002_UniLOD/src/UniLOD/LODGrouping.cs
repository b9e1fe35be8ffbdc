namespace UniLOD
{
	/// <summary>
	/// The component added by the name "LODGrouping"; its behaviour is LODGroupingInternal's.
	/// </summary>
	public class LODGrouping : LODGroupingInternal
	{
	}
}
