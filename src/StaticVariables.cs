/// <summary>
/// Static fields shared program-wide: a checkpoint counter starting at zero, a checkpoint total,
/// completion and crash flags, and crash damage.
/// </summary>
public class StaticVariables {
  public static int currentCheckPoint = 0, totalCheckPoint;
  public static bool isCompleted, isCrashed;
  public static float crashDamage;
  public static bool resetTextCheckpoint;
}
