namespace UniLOD
{
	/// <summary>
	/// The component added by the name "LODModel"; its behaviour is LODModelInternal's.
	/// </summary>
	public class LODModel : LODModelInternal
	{
	}
}
