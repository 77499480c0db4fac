/// <summary>
/// An advertising network that shows ads for AdsController.
/// </summary>
public interface IAdsProvider
{
    void InitializeProvider();

    bool IsAdAvailable(AdType type);

    void ShowAdvertising(AdType type);
}
