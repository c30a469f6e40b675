/*
 * A dialogue step asset holding the text, reply label, an event, an optional shop, quests and
 * follow-up replies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DrameTec
{
    [CreateAssetMenu(menuName = "ScriptableObjects/DrameTec/NPCChatNode")]
    public class NPCChatNode : ScriptableObject
    {
        [TextArea(2, 4)]
        public string displayText;
        public string selectText;
		public UnityEvent selectEvent;
		public NPCShopNode shop;
		public List<NPCQuestNode> quests;
		[HideInInspector] public List<NPCChatNode> responses = new List<NPCChatNode>();
		public List<NPCChatNode> allResponses = new List<NPCChatNode>();

		internal virtual void OnEnable()
		{
			// When any are set, responses becomes the same list as allResponses, not a copy.
			if (allResponses.Count != 0) responses = allResponses;
		}
	}
}
