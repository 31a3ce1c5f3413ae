/// <summary>
/// Callback type that receives the AstarPath script instance and returns nothing.
/// </summary>
public delegate void OnScanDelegate(AstarPath script);
