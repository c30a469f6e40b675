/*
 * Serializable data for one quest requirement: display text, the items that count toward it (given
 * directly or by name), and a progress counter with its target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrameTec
{
	[Serializable]
	public class NPCQuestCondition
	{
		/// <summary>
		/// The single item and itemByName fields are folded into items by NPCQuestNode.LoadData.
		/// </summary>
		[Header("Deprecated")]
		[Obsolete]
		public Item item;
		[Obsolete]
		public string itemByName;

		public string requirement = "(Example) 'Pull lever in [example location]' or 'Give 3 Shovels'";
		public List<Item> items = [];
		public List<string> itemsByName = [];
		public short progress = 0;
		public short progressMax = 0;
	}

}
