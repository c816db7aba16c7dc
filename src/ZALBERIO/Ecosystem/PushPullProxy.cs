/*
 * Keeps two integer scores in Dialogue System Lua variables and tests them against PushPullStatus
 * thresholds. The send methods overwrite a score. The plain tests compare the net score (push
 * minus pull, or pull minus push), and the isolated tests compare one score alone.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace ZALBERIO.Ecosystem
{
    public class PushPullProxy : MonoBehaviour
    {
        const string PUSH_VARIABLE = "Ecosystem_Push";
        const string PULL_VARIABLE = "Ecosystem_Pull";

        /// <summary>
        /// Overwrites the stored value rather than adding to it.
        /// </summary>
        public void SendPush(int sendScale)
        {
            DialogueLua.SetVariable(PUSH_VARIABLE, sendScale);
        }

        public void SendPull(int sendScale)
        {
            DialogueLua.SetVariable(PULL_VARIABLE, sendScale);
        }

        public bool TestPush(PushPullStatus statusScale)
        {
            return CalculatePush(statusScale);
        }

        public bool TestPushIsolated(PushPullStatus statusScale)
        {
            return CalculatePush(statusScale, true);
        }

        bool CalculatePush(PushPullStatus statusScale, bool isIsolated = false)
        {
            // With push 5 and pull 2, the net push is 3, so a threshold of value 3 passes and 4
            // fails; the isolated test compares 5 instead.
            int push = DialogueLua.GetVariable(PUSH_VARIABLE).asInt;
            if (!isIsolated)
            {
                int pull = DialogueLua.GetVariable(PULL_VARIABLE).asInt;
                push -= pull;
            }

            return push >= (int)statusScale;
        }

        public bool TestPull(PushPullStatus statusScale)
        {
            return CalculatePull(statusScale);
        }

        public bool TestPullIsolated(PushPullStatus statusScale)
        {
            return CalculatePull(statusScale, true);
        }

        bool CalculatePull(PushPullStatus statusScale, bool isIsolated = false)
        {
            // Mirrors CalculatePush with the roles swapped: pull 2 against push 5 nets −3, so any
            // non-negative threshold fails.
            int pull = DialogueLua.GetVariable(PULL_VARIABLE).asInt;
            if (!isIsolated)
            {
                int push = DialogueLua.GetVariable(PUSH_VARIABLE).asInt;
                pull -= push;
            }

            return pull >= (int)statusScale;
        }
    }
}
