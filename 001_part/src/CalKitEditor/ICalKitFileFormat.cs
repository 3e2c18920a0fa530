namespace CalKitEditor
{
	/// <summary>
	/// A cal kit file-format plugin: implemented by the plugin makers' classes and by CalKitFile.
	/// </summary>
	public interface ICalKitFileFormat
	{
	}
}
