using UnityEngine;

namespace AM.Interactives
{
    /// <summary>
    /// An interactive that drives the interaction panel through an InteractionPanelProxy.
    /// </summary>
    public interface iInteractive
    {
        /// <summary>
        /// Runs the panel's idle and examine coroutines.
        /// </summary>
        MonoBehaviour monoBehaviour { get; }

        /// <summary>
        /// Key of the panel title and the Examine text in InteractiveDescriptions.
        /// </summary>
        InteractiveItem interactiveItem { get; }

        /// <summary>
        /// Called every frame while the panel or the Examine text is up.
        /// </summary>
        void OnPanelIdle();

        /// <summary>
        /// Called once the panel is cancelled and its "Cancel" animation has played.
        /// </summary>
        void OnPanelClose();
    }
}
