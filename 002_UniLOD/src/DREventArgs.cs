/// <summary>
/// Called when a data resource has finished loading.
/// </summary>
/// <param name="Value">The loaded data resource.</param>
public delegate void DREventArgs(DR Value);
