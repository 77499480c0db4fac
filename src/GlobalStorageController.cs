/// <summary>
/// Lazily creates one shared holder of a LocalStorage on first Instance access, though the
/// constructor stays public.
/// </summary>
public class GlobalStorageController
{
	private static GlobalStorageController _instance;
	public static GlobalStorageController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GlobalStorageController();
			}
			return _instance;
		}
	}

	public LocalStorage LocalStorage { get; private set; }

	public GlobalStorageController()
	{
		LocalStorage = new LocalStorage();
	}
}
