/*
 * A single dialogue panel that shows one NPCChatNode at a time and offers its replies as buttons.
 * Talk runs the node's event and then does one of three things. It hands over to the shop panel,
 * builds the reply list with quest replies placed first and shows it, or closes the panel when the
 * node has no replies. Respond and Page read the same reply list and page counter, four replies
 * per page.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using GameNetcodeStuff;

namespace DrameTec
{
    public class NPCChat : MonoBehaviour
    {
        [SerializeField] internal TMP_Text nameBox;
        [SerializeField] private TMP_Text messageBox;
        public TMP_Text[] responseSelect = null;
        [SerializeField] private TMP_Text pageShow;

        internal Animator animator;

        List<NPCChatNode> responses = new List<NPCChatNode>();
        ushort page = 0;

        internal int animTalk = Animator.StringToHash("Talk");
        private int animIdle = Animator.StringToHash("Idle");

        public static NPCChat Instance { get; private set; }

        public void Talk(NPCChatNode message)
        {
            page = 0;
            pageShow.text = "0";

            // The event fires before branching, so it runs even when the node opens the shop or
            // ends the conversation.
            if (message.selectEvent != null) message.selectEvent.Invoke();
            if (message.shop != null)
            {
                message.shop.GetItems();
                NPCShop.Instance.gameObject.SetActive(true);
                NPCShop.Instance.OpenShop(message.shop);
                this.gameObject.SetActive(false);
                return;
            }
            else if (message.responses.Count != 0)
            {
                responses.Clear();
                responses.AddRange(message.responses);
                if (message.quests.Count != 0)
                {
                    foreach (NPCQuestNode quest in message.quests)
                    {
                        // A completed, claimed quest adds nothing; a completed, unclaimed one
                        // fires completeEvent and puts questComplete first.
                        if (quest.IsComplete())
                        {
                            if (quest.claimed) continue;
                            else
                            {
                                quest.completeEvent.Invoke();
                                responses.Insert(0, quest.questComplete);
                            }
                        }
                        else
                        {
                            // Each insert goes to index 0, so a player holding a matching item
                            // sees questProgress above questDefault, and later quests end up above
                            // earlier ones.
                            responses.Insert(0, quest.questDefault);
                            if (GameNetworkManager.Instance.localPlayerController.isHoldingObject)
                            {
                                foreach (NPCQuestCondition condition in quest.conditions)
                                {
                                    // The break stops at the first matching condition, so
                                    // questProgress is added at most once per quest.
                                    if (condition.items.Contains(GameNetworkManager.Instance.localPlayerController.currentlyHeldObjectServer.itemProperties))
                                    {
                                        responses.Insert(0, quest.questProgress);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                messageBox.SetText(message.displayText);
                StartCoroutine(TalkDelay());
                // Page 0 is shown here: button n gets reply n, and buttons without a reply hide
                // their parent.
                for (int n = 0; n < responseSelect.Length; n++)
                {
                    if (n >= responses.Count)
                    {
                        responseSelect[n].transform.parent.gameObject.SetActive(false);
                        continue;
                    }
                    else
                    {
                        responseSelect[n].text = responses[n].selectText;
                        responseSelect[n].transform.parent.gameObject.SetActive(true);
                    }
                }
                // Puts the local player into menu mode: the cursor is unlocked, the hint is
                // cleared, and the hovered trigger is saved and then cleared.
                GameNetworkManager.Instance.localPlayerController.inSpecialMenu = true;
                Cursor.lockState = CursorLockMode.None;
                GameNetworkManager.Instance.localPlayerController.cursorIcon.enabled = false;
                GameNetworkManager.Instance.localPlayerController.cursorTip.text = "";
                if (GameNetworkManager.Instance.localPlayerController.hoveringOverTrigger != null)
                    GameNetworkManager.Instance.localPlayerController.previousHoveringOverTrigger = GameNetworkManager.Instance.localPlayerController.hoveringOverTrigger;
                GameNetworkManager.Instance.localPlayerController.hoveringOverTrigger = null;
                return;
            }

            // A node with no shop and no replies ends the conversation and releases the player
            // from menu mode.
            this.gameObject.SetActive(false);
            if (GameNetworkManager.Instance.localPlayerController.inSpecialMenu) GameNetworkManager.Instance.localPlayerController.SetInSpecialMenu(false);
        }

        public void Respond(int response)
        {
            foreach (TMP_Text t in responseSelect) t.transform.parent.gameObject.SetActive(false);
            // The button index plus four per page picks the reply: button 2 on page 1 gives
            // responses[6].
            Talk(responses[response + page * 4]);
        }

        public void Page(bool next)
        {
            if (next) page++;
            else page--;
            pageShow.text = page.ToString();
            int n = page * 4;
            for (int t = 0; t < responseSelect.Length; t++)
            {
                if (t + n >= responses.Count)
                {
                    responseSelect[t].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    responseSelect[t].text = responses[t + n].selectText;
                    responseSelect[t].transform.parent.gameObject.SetActive(true);
                }
            }
        }

        IEnumerator TalkDelay()
        {
            messageBox.maxVisibleCharacters = 0;
            int length = messageBox.text.Length;
            // One more character shows every 0.05 seconds until all are visible, so a 40-character
            // message takes about 2 seconds.
            for (int n = 0; n <= length; n++)
            {
                messageBox.maxVisibleCharacters = n;
                yield return new WaitForSeconds(0.05f);
            }
            yield break;
        }

        void OnDisable()
        {
            // Returns the last NPC's animator to idle whenever the panel is hidden.
            if (animator != null) animator.Play(animIdle);
        }

        private void Awake()
        {
            // A newer panel replaces and destroys the old one, and starts hidden until Welcome
            // shows it.
            if (Instance != null) Destroy(Instance.gameObject);
            Instance = this;
            gameObject.SetActive(false);
        }
    }
}
