/// <summary>
/// Server verdict on a purchase: Success or SuccessTest (a test purchase) grant the goods, Failed
/// refuses them, Error means the server could not be asked and validation is retried later.
/// </summary>
public enum ValidationResult
{
    Success,
    SuccessTest,
    Failed,
    Error
}
