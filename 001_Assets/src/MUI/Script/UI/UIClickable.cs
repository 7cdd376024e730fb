namespace UI
{
	public interface UIClickable
	{
		void Click();
	}
}
