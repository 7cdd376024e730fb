// Marks the inspectors that a quest-log entry may use for its input.
public interface IQuestlogInput
{
}
