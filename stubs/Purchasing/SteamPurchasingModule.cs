// Stand-in for the Steam purchasing module for Unity IAP (namespace Cmn): no Steam client, so nothing is ever restored.
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Cmn
{
	public interface ISteamIAPExtension : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class SteamPurchasingModule : IPurchasingModule
	{
		static SteamPurchasingModule instance;

		public static SteamPurchasingModule Instance() => instance ??= new SteamPurchasingModule();

		public void Configure(IPurchasingBinder binder) => binder.RegisterExtension<ISteamIAPExtension>(new SteamIAPExtension());

		class SteamIAPExtension : ISteamIAPExtension
		{
			public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(false);
		}
	}
}
