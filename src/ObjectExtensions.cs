public static class ObjectExtensions
{
	/// <summary>
	/// Destroys the passed object with DestroyImmediate when running in the editor outside of play mode,
	/// otherwise with Destroy.
	/// </summary>
	/// <remarks>
	///	Useful if you're writing code that runs both in the editor and in play mode.
	/// </remarks>
	/// <param name="obj">The object to destroy</param>
	/// <param name="deleteAsset">If set to <c>true</c>,
	///		the object will be deleted as an asset. Passed directly into DestroyImmediate.</param>
	public static void Destroy(this UnityEngine.Object obj, bool deleteAsset = false)
	{
		// In edit mode DestroyImmediate is used, because Destroy is deferred and only works in
		// play mode. In a built player isEditor is false, so Destroy is always used there.
		if (UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
		{
			UnityEngine.Object.DestroyImmediate(obj, deleteAsset);
		}
		else
		{
			UnityEngine.Object.Destroy(obj);
		}
	}
}
