/// <summary>
/// Contract for a quest's whole life: generate, activate, finish or cancel, save as text, and
/// report rewards, texts and fleets.
/// </summary>
public interface IQuest
{
	bool Generate();
	void Activate();
	bool IsFinished();
	void Close();
	void Cancel();
	string GetSaveString();
	void LoadFromString(string s);
	int GetReward();
	bool CanDoubleReward();
	int GetReputation();
	eNation GetNation();
	string GetTitle();
	string GetDescription();
	string GetQuestLog();
	bool IsFleetObjective(Fleet f);
	bool CanJumpToFleet(Fleet f);
}
