/// <summary>
/// Abstract cross plataform bindings base class
/// </summary>
public abstract class CrossPlatformBindings {
	/// <summary>
	/// Some platforms return null for identifiers they do not support, so callers must handle null.
	/// </summary>
	public abstract string GetIDFV();

	public abstract string GetIDFA();

	public abstract string GetADID();

	public abstract string GetASID();

	public abstract string GetMacAddress();

	public abstract string GetOSName();

	public abstract string GetOSVersion();

	/// <summary>
	/// Each platform decides how hour is used: Android multiplies it by 60, and iOS passes it
	/// unchanged.
	/// </summary>
	public abstract void ScheduleLocalNotification(int hour, string message);

	public abstract void ClearAllLocalNotifications();

	public abstract void SetApplicationIconBadgeNumber(int number);
}
