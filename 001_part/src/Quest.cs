/// <summary>
/// Stores quest progress in one static field, which SetQuestProgress simply overwrites.
/// </summary>
public class Quest {
	public static int CurrentProgress;

	public static void SetQuestProgress (int progress) {
		CurrentProgress = progress;
	}
}
