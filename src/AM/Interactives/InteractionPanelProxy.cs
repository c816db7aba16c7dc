/*
 * Drives the shared interaction panel for an iInteractive owner. Prime stores the owner and sends
 * InteractionPanel an option list headed by Examine, and Show must follow Prime because it reads
 * the owner. Show starts a coroutine on the owner's MonoBehaviour that calls OnPanelIdle every
 * frame and, on cancel, closes the panel and calls OnPanelClose. Examine shows the item's
 * description until interact is pressed, then calls Show again.
 */
using UnityEngine;
using System.Collections;
using AM.UI;

namespace AM.Interactives {
    public class InteractionPanelProxy
    {
        private iInteractive parent {get;set;}
        private Coroutine idleCoroutine {get;set;}
        private Coroutine examineCoroutine {get;set;}
        private bool m_noExit;

        public void Prime (iInteractive parent, params InteractionOption[] options)
        {
            Prime(parent, false, options);
        }

        public void Prime (iInteractive parent, bool noExit, params InteractionOption[] options)
        {
            this.parent = parent;
            m_noExit = noExit;

            // The array is one slot larger than the passed options so Examine sits at index 0;
            // with no extra options the panel offers only Examine.
            InteractionOption[] newOptions = new InteractionOption[options.Length + 1];
            newOptions[0] = new InteractionOption("Examine", Examine);

            for (int i = 0; i < options.Length; i++)
                newOptions[i + 1] = options[i];

            // ExitIdle is appended to every option's callback, so picking any option hides the
            // panel and stops the idle coroutine; an owner that wants the panel back must call
            // Show again.
            for (int j = 0; j < newOptions.Length; j++)
                newOptions[j].callback += ExitIdle;

            InteractionPanel.SetOptions(InteractiveDescriptions.GetName(parent.interactiveItem), noExit, newOptions);
        }

        public void Show ()
        {
            InteractionPanel.ShowDisplay();
            idleCoroutine = parent.monoBehaviour.StartCoroutine(OnIdle());
        }

        private IEnumerator OnIdle ()
        {
            parent.OnPanelIdle();
            // Yielding once before the loop means cancel is first read on the frame after Show.
            yield return null;

            while (true)
            {
                parent.OnPanelIdle();
                // Cancel is ignored while the panel animates or when primed with noExit; otherwise
                // the Cancel animation plays out before ExitPanel runs.
                if (InteractionPanel.onAnimation == false && m_noExit == false && AM.GameManagement.InputManagement.GlobalInput.cancelDown) {
                    AM.Audio.Stings.Play(AM.Audio.Sting.InteractSelect);
                    InteractionPanel.instance.StartCoroutine(InteractionPanel.instance.WaitForAnimation("Cancel",ExitPanel));
                }
                yield return null;
            }

        }

        private void ExitPanel ()
        {
            ExitIdle();
            parent.OnPanelClose();
        }

        private void ExitIdle ()
        {
            InteractionPanel.HideDisplay();
            if (idleCoroutine != null)
                parent.monoBehaviour.StopCoroutine(idleCoroutine);
        }

        private void Examine ()
        {
            examineCoroutine = parent.monoBehaviour.StartCoroutine(OnExamine());
        }

        private IEnumerator OnExamine ()
        {
            MessagePanel.ShowMessage(InteractiveDescriptions.GetDescription(parent.interactiveItem), true);

            parent.OnPanelIdle();
            yield return null;

            while (true)
            {
                parent.OnPanelIdle();
                if (AM.GameManagement.InputManagement.GlobalInput.interactDown)
                    break;

                yield return null;
            }

            MessagePanel.Exit();
            yield return null;

            Show();
        }

    }
}
