/// <summary>
/// Holds tuning values for car crash and explosion timing and upward velocities, plus a fixed lane
/// count; with five lanes, integer division gives LaneMin -2 and LaneMax 2.
/// </summary>
public static class GameConstants {
	public static float carCrashedDuration = 0.5f;
	public static float carCrashUpVelocity = 4;
	public static float carExplodedDuration = 1f;
	public static float carExplodeUpVelocity = 10;
	public static float carExplodeAVelocity = 10;
	
	private static int laneCount = 5;
	
	public static int LaneCount {
		get { return GameConstants.laneCount; }
	}
	
	public static int LaneMin {
		get { return -GameConstants.laneCount / 2; }
	}
	
	public static int LaneMax {
		get { return GameConstants.laneCount / 2; }
	}
}
