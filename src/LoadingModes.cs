/// <summary>
/// Supplies the localized start and end texts and the progress value that the scene loading screen
/// shows for each loading stage. Each subclass takes its texts from the "Predefined" table. Each
/// gets its progress from its own source: a constant, the location controller, or the scene
/// loader's bundle progress.
/// </summary>
public abstract class BaseLoadingMode
{
	public abstract string GetLoadingStartAnimationText();
	public abstract string GetLoadingEndAnimationText();
	public abstract float GetProgressValue();
}

public class DefaultLoadingMode : BaseLoadingMode
{
	public override string GetLoadingEndAnimationText()
	{
		return Language.Get( "LoadingScreen.Loading", "Predefined" );
	}

	public override string GetLoadingStartAnimationText()
	{
		return Language.Get( "LoadingScreen.Loading...", "Predefined" );
	}

	/// <summary>
	/// A constant 1 fills the bar and drops the percentage suffix, because the screen hides the
	/// suffix when progress equals exactly 1.
	/// </summary>
	public override float GetProgressValue()
	{
		return 1f;
	}
}

public class LocationsLoadingMode : BaseLoadingMode
{
	public override string GetLoadingEndAnimationText()
	{
		return Language.Get( "LoadingScreen.LocationsLoading", "Predefined" );
	}

	public override string GetLoadingStartAnimationText()
	{
		return Language.Get( "LoadingScreen.LocationsLoading...", "Predefined" );
	}

	public override float GetProgressValue()
	{
		return GameController.Instance.Locations.GetLoadingProgressValue();
	}
}

public class ResourcesLoadingMode : BaseLoadingMode
{
	public override string GetLoadingEndAnimationText()
	{
		return Language.Get( "LoadingScreen.ResourcesLoading", "Predefined" );
	}

	public override string GetLoadingStartAnimationText()
	{
		return Language.Get( "LoadingScreen.ResourcesLoading...", "Predefined" );
	}

	public override float GetProgressValue()
	{
		return SceneLoader.Instance.GetBundlesLoadingProgressValue();
	}
}
