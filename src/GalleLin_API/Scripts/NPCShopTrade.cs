/*
 * Serializable trade entry: the wanted item and the given item, each also by name.
 */
using System;
using UnityEngine;

namespace DrameTec
{
	[Serializable]
	public class NPCShopTrade
	{
		public Item tradeWant;
		public string tradeWantByName;
		public Item tradeGive;
		public string tradeGiveByName;
	}
}
