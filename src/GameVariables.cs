/// <summary>
/// Static run and selection state that persists across scene loads.
/// </summary>
public static class GameVariables {
	public static string selectedCarPrefabName;
	public static int selectedGarageIndex = 0;
	public static int carsDestroyed;
	public static float prevBestDistance;
}
