namespace com.adjust.sdk
{
	/// <summary>
	/// Selects the Sandbox or Production environment for the Adjust SDK.
	/// </summary>
	public enum AdjustEnvironment {
        Sandbox,
        Production
    }
}
