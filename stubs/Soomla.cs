// Stand-in for the Soomla store, a billing service that cannot be had here. The market answers
// unpaid: only a test's own call (marketPays) makes it pay. Balances are kept for the process, as a
// device keeps them between launches.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public class PurchasableVirtualItem
	{
		public string ID;
	}

	public class VirtualCurrency : PurchasableVirtualItem { }

	public class VirtualCurrencyPack : PurchasableVirtualItem { }

	public class VirtualGood : PurchasableVirtualItem { }

	public class LifetimeVG : VirtualGood
	{
		public string Name, Description;
		public PurchaseType PurchaseType;

		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
		{
			Name = name;
			Description = description;
			ID = itemId;
			PurchaseType = purchaseType;
		}
	}

	public class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized;
		public static Action<PurchasableVirtualItem, string> OnItemPurchased;
	}

	public static class SoomlaStore
	{
		internal static Dictionary<string, VirtualGood> goods = new Dictionary<string, VirtualGood>();
		// Set by a test alone: the market pays for what is bought.
		public static bool marketPays;

		public static void Initialize(IStoreAssets storeAssets)
		{
			goods.Clear();
			// Only GetGoods is asked for; the version, currencies, packs and categories that the
			// Soomla store also takes in are never read here.
			foreach (VirtualGood good in storeAssets.GetGoods())
				goods[good.ID] = good;
			StoreEvents.OnSoomlaStoreInitialized?.Invoke();
		}
	}

	public static class StoreInventory
	{
		static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) => balances.TryGetValue(itemId, out int balance) ? balance : 0;
		public static void TakeItem(string itemId, int amount) => balances[itemId] = Math.Max(0, GetItemBalance(itemId) - amount);

		public static void BuyItem(string itemId)
		{
			if (!SoomlaStore.goods.TryGetValue(itemId, out VirtualGood good))
			{
				Debug.LogError("SOOMLA: no item with the id " + itemId);
				return;
			}
			if (!SoomlaStore.marketPays)
				return;
			balances[itemId] = GetItemBalance(itemId) + 1;
			StoreEvents.OnItemPurchased?.Invoke(good, "");
		}
	}
}
