/*---------------------
 * GoldManager: the player's credits. Pay may go below zero (a loan);
 * TryToPay pays only when there is enough, PaymentFailed tells whether the last try failed.
 */
public static class GoldManager
{
	static int gold;
	static bool paymentFailed;

	public static int Get()
	{
		return gold;
	}

	public static void Add(int n)
	{
		gold += n;
	}

	public static void Pay(int n)
	{
		gold -= n;
	}

	public static bool TryToPay(int n)
	{
		paymentFailed = n > gold;
		if (!paymentFailed)
			gold -= n;
		return !paymentFailed;
	}

	public static bool PaymentFailed()
	{
		return paymentFailed;
	}

	public static void Reset()
	{
		gold = 0;
		paymentFailed = false;
	}

	public static string GetSaveString()
	{
		return gold.ToString();
	}

	public static void LoadFromString(string s)
	{
		Reset();
		int.TryParse(s, out gold);
	}
}
